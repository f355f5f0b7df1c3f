using System;
using System.Threading;
using Microsoft.Owin.Hosting;

namespace AukcniSystemAPI
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost:5000/";
            using (WebApp.Start<Startup>(url))
            {
                Console.WriteLine("AukcniSystemAPI: " + url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
