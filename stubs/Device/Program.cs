// The stand-in phone's program: starts the app and reads the phone's input, a line each:
//   tap NAME|TEXT [INDEX]   tap an element by x:Name or visible text (button, tappable view, list row, tab, switch)
//                           or a link of a web page by its address (shown as <ADDRESS> after "web:")
//   type NAME TEXT          type into an Entry / Editor / SearchBar (a SearchBar then searches)
//   pick NAME INDEX|TEXT    choose in a Picker
//   toggle NAME             turn a Switch / CheckBox
//   press NAME, release NAME   hold a button down, let it go
//   answer TEXT             press a button of the alert on top
//   back, rotate, shake     the phone's back button, turning the phone, shaking it
//   notify KEY=VALUE ...    open a push notification with this data (videoId=ID)
//   drag NAME X1 Y1 X2 Y2   a finger on the element's native view, in pixels
//   scroll NAME             scroll a list or scroll view down by a screen
//   pause, resume           the app goes to the background and comes back
//   wait SECONDS, screen, quit (end of input also quits)
// Options: --storage DIR, --pictures DIR, --microphone WAV (defaults: CALTARIX_STORAGE, CALTARIX_PICTURES,
// CALTARIX_MICROPHONE). On a terminal the app keeps running between lines; with piped input time passes only
// in the commands (wait).
using System;
using System.Threading;

namespace caltarix.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var phone = new Phone();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--storage":
                        phone.Storage = args[i + 1];
                        break;
                    case "--pictures":
                        phone.Pictures = args[i + 1];
                        break;
                    case "--microphone":
                        phone.Microphone = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("usage: caltarix.Device [--storage DIR] [--pictures DIR] [--microphone WAV]");
                        return 2;
                }
            }
            phone.Start();

            bool interactive = !Console.IsInputRedirected;
            bool quit = false;
            var pump = new Thread(() =>
            {
                while (!Volatile.Read(ref quit))
                    phone.Run(TimeSpan.FromMilliseconds(100));
            }) { IsBackground = true };
            if (interactive)
                pump.Start();

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (!interactive)
                    Console.WriteLine("> " + line);
                phone.Do(line);
            }
            Volatile.Write(ref quit, true);
            if (interactive)
                pump.Join();
            phone.Stop();
            return 0;
        }
    }
}
