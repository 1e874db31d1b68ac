using UnityEngine;

public static class SC_AbTestingManager
{
    /// <summary>
    /// The first launch puts the player in group A or B at random; the save keeps the group.
    /// </summary>
    public static void SetUpAbTesting()
    {
        if (SC_SaveManager.saveContainer.s_ab_group == "")
        {
            SC_SaveManager.saveContainer.s_ab_group = Random.Range(0, 2) == 0 ? "A" : "B";
            SC_SaveManager.Save();
        }
        Debug.Log("A/B testing group " + SC_SaveManager.saveContainer.s_ab_group);
    }
}
