// Stand-in SMTP server: dotnet run --project stubs/SmtpStub -- [port] [folder]
using System;
using System.Threading;
using SmtpStub;

var port = args.Length > 0 ? int.Parse(args[0]) : 2525;
var folder = args.Length > 1 ? args[1] : "mail";
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, messages in {System.IO.Path.GetFullPath(folder)}");
await SmtpStubServer.Start(port, folder, CancellationToken.None);
