// Stand-in for Android starting the app: it starts the web-service stand-in when LANSARA_WS_URL is not
// set, creates the app's MainActivity, runs its OnCreate on the host's UI thread and keeps the UI loop
// running until stopped (Ctrl+C).
using System;
using Xamarin.Forms.Platform.Android;

if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LANSARA_WS_URL")))
    Environment.SetEnvironmentVariable("LANSARA_WS_URL", Solveren.SolverenServer.Start());
Console.WriteLine("LANSARA_WS_URL=" + Environment.GetEnvironmentVariable("LANSARA_WS_URL"));
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; AndroidHost.Stop(); };
AndroidHost.Launch(new lansara.Droid.MainActivity());
AndroidHost.RunLoop();
