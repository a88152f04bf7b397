// The phone: plays the Android device for the app. It sets the device root, pairs one stand-in
// Zenith receiver, starts the manifest's launcher activity and prints the screen, then reads
// commands from standard input, one a line: screen, tap <id or text>, type <id> <text>, button <id>
// (the button at the end of that field), back, wait <seconds>, reply <command> <answer> (the receiver's answer to that command line), quit.
// --root DIR picks the device's folder, --camera FILE the picture the camera sees (a QR code of a
// receiver).
using System;
using System.Globalization;
using System.IO;

namespace Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = Path.Combine(Directory.GetCurrentDirectory(), "device");
            string camera = null;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--root")
                    root = args[i + 1];
                else if (args[i] == "--camera")
                    camera = Path.GetFullPath(args[i + 1]);

            using (PhoneDriver phone = new PhoneDriver(root))
            {
                Stubs.Devices.Camera.ImageFile = camera;
                phone.Start();
                Console.WriteLine(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                        continue;
                    string[] parts = line.Split(new[] { ' ' }, 2);
                    string argument = parts.Length > 1 ? parts[1].Trim() : "";
                    try
                    {
                        switch (parts[0].ToLowerInvariant())
                        {
                            case "screen":
                                break;
                            case "tap":
                                if (!phone.Tap(argument))
                                    Console.WriteLine("nothing to tap: " + argument);
                                break;
                            case "type":
                                string[] typed = argument.Split(new[] { ' ' }, 2);
                                if (!phone.Type(typed[0], typed.Length > 1 ? typed[1] : ""))
                                    Console.WriteLine("no field: " + typed[0]);
                                break;
                            case "back":
                                phone.Back();
                                break;
                            case "wait":
                                phone.Wait(double.Parse(argument, CultureInfo.InvariantCulture));
                                break;
                            case "button":
                                if (!phone.TapEditButton(argument))
                                    Console.WriteLine("no field: " + argument);
                                break;
                            case "reply":
                                string[] reply = argument.Split(new[] { ' ' }, 2);
                                phone.Receiver.SetReply(reply[0], reply.Length > 1 ? reply[1] : "");
                                break;
                            case "quit":
                                return 0;
                            default:
                                Console.WriteLine("commands: screen, tap <id or text>, type <id> <text>, button <id>, back, wait <seconds>, reply <command> <answer>, quit");
                                continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("error: " + e.Message);
                    }
                    Console.WriteLine(phone.Screen());
                    if (phone.Top == null)
                    {
                        Console.WriteLine("(the app has closed)");
                        return 0;
                    }
                }
            }
            return 0;
        }
    }
}
