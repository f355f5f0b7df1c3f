/*
 * Serves the API at the URL from the first argument or a local default, runs
 * ShareRepository.SendNotification on a timer, and keeps both alive until the process ends.
 */
using System;
using System.Threading;
using AukcniSystemAPI.Repository;
using Microsoft.Owin.Hosting;

namespace AukcniSystemAPI
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://localhost:5000/";
            using (WebApp.Start<Startup>(url))
            // Konec aukcí: hned po startu a pak každou minutu
            using (new Timer(x => ShareRepository.SendNotification(), null, 0, 60000))
            {
                Console.WriteLine("AukcniSystemAPI: " + url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
