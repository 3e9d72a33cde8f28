// Starts the app here as Android would, on a screen of 960×600 unless an argument gives
// WIDTHxHEIGHT, then reads one command a line from standard input until it ends:
//   wait SECONDS | tap | slower | faster | mute | leave | return | shot FILE.png
using RatMaze.Host;

int width = 960, height = 600;
if (args.Length > 0)
{
    var size = args[0].Split('x');
    if (size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height) || width <= 0 || height <= 0)
    {
        Console.Error.WriteLine("usage: Host [WIDTHxHEIGHT] < commands");
        return 2;
    }
}

var phone = new Phone(width, height);
Console.WriteLine(phone.Status());
while (Console.ReadLine() is { } line)
    Console.WriteLine(phone.Run(line));
return 0;
