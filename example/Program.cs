// The start: builds the menu scene, then runs the commands typed on standard input, one a line.
using System;

MenuScene.build();
Console.Write(MenuScene.report());
for (string line = Console.ReadLine(); line != null; line = Console.ReadLine()) {
	Console.WriteLine("> " + line);
	Console.Write(MenuScene.run(line));
}
