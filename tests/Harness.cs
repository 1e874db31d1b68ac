/*
 * Sends console output to a buffer so tests can read what the game prints. Each test also gets a
 * fresh temporary save folder, cleared environment settings, cleared IronSource event fields,
 * reset static AdManager values and a dropped save cache. Launch turns "NAME=value" strings into
 * environment variables and builds a new Game, and Do feeds it typed commands. Both return only
 * the text printed during the call, because they note the buffer's length first. The remaining
 * helpers find named objects, singletons and AI racers, and call methods by name; Dispose gives
 * the console back.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a fresh save and settings, and reads what it prints.
/// </summary>
public abstract class Harness : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    protected Game game;

    protected Harness()
    {
        Console.SetOut(output);
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        foreach (string setting in new[] { "IRONSOURCE_FILL", "GA_COMMAND_CENTER", "KETCHAPP_GDPR", "KETCHAPP_PROMO" })
            Environment.SetEnvironmentVariable(setting, null);
        foreach (FieldInfo f in typeof(IronSourceEvents).GetFields())
            f.SetValue(null, null);
        AdManager.f_interstitialTimerStartValue = 30;
        AdManager.b_IsInGame = false;
        ForgetSave();
    }

    public void Dispose() => Console.SetOut(console);

    /// <summary>
    /// Nulls the private static _saveContainer by reflection, so the cached save is dropped and not
    /// carried into the next game.
    /// </summary>
    static void ForgetSave() => typeof(SC_SaveManager).GetField("_saveContainer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    protected static SC_SaveManager.SaveContainer Save => SC_SaveManager.saveContainer;

    /// <summary>Starts the game with settings "NAME=value"; a restart reads the save from its file.</summary>
    protected string Launch(params string[] settings)
    {
        foreach (string setting in settings)
            Environment.SetEnvironmentVariable(setting.Split('=', 2)[0], setting.Split('=', 2)[1]);
        ForgetSave();
        // Text printed before this point, such as earlier launches, is cut off from the returned
        // string.
        int start = output.GetStringBuilder().Length;
        game = new Game();
        return output.ToString().Substring(start);
    }

    /// <summary>Runs typed commands and returns what they printed.</summary>
    protected string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
            game.Command(command);
        return output.ToString().Substring(start);
    }

    protected string Output => output.ToString();

    protected string Win() => Do("play", "wait 3", "tap", "wait 20");
    protected string Lose() => Do("play", "wait 16");

    protected GameObject Named(string name) => game.named[name];
    protected string TextOf(string name) => Named(name).GetComponent<Text>().text;
    protected static MainCharacter Player => MainCharacter.Instance;
    /// <summary>
    /// Racers are numbered from one, so Bot(1) is AI.members[0].
    /// </summary>
    protected static AI Bot(int n) => AI.members[n - 1];

    /// <summary>
    /// Splitting on the part gives one more piece than it has matches: "x-x-x" split on "-" gives 3
    /// pieces, so 2.
    /// </summary>
    protected static int Count(string text, string part) => text.Split(part).Length - 1;

    /// <summary>Sends a message to a component's method by name, as the engine does.</summary>
    protected static void Message(object target, string method, params object[] args)
    {
        // Walks from the runtime type up through each base type, so private methods declared on a
        // base class are found too. The first match is invoked, and if no type has the method
        // nothing happens.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                m.Invoke(target, args);
                return;
            }
        }
    }
}
