// Starts the game and reads typed commands, one a line, until quit or the end of input.
Game game = new Game();
string line;
while ((line = System.Console.ReadLine()) != null && game.Command(line))
{
}
