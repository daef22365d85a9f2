// The platform project's part: starts the phone stand-in, registers the platform's services,
// creates App, starts it, shows the screen and reads the commands of standard input.
using System;
using MimeTor;
using MimeTor.Interfaces;
using MimeTor.Phone;
using MimeTor.Util;
using Xamarin.Forms;

var phone = new Phone();
DependencyService.Register<IAppHandler, AppLauncher>();
DependencyService.Register<INotificationManager, LocalNotifications>();

Console.Write(phone.Launch(() => new App()));
string command;
while ((command = Console.ReadLine()) != null)
{
    command = command.Trim();
    if (command.Length == 0)
        continue;
    Console.WriteLine("> " + command);
    Console.Write(phone.Do(command));
    if (command == "quit")
        break;
}
