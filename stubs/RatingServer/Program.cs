// Stands in for the game's rating server: runs RatingServer on 127.0.0.1 until stopped (Ctrl+C or
// a kill). Its one argument is the port (default 8080); the game reaches it through the standard
// http_proxy setting, e.g. http_proxy=http://127.0.0.1:8080 (see README.md).
using System;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
var server = new RatingServer();
server.Start(port);
Console.WriteLine("Rating server for http://rating.example/api/rate.php on 127.0.0.1:" + server.Port);
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
stop.Wait();
server.Stop();
