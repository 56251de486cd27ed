// Stands in for the Microsoft.AppCenter and Microsoft.AppCenter.Crashes packages: nothing leaves the phone;
// Start keeps and prints the services started.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static List<Type> Services { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            Services.AddRange(services.Except(Services).ToList());
            Console.WriteLine("AppCenter: started " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
