// Stand-in for the SMTP server of the organisation, which can't be had here: accepts mail on a local port
// and keeps each message as an .eml file in a folder, where a test or a person can read it.
using System;
using System.Buffers;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace SmtpStub
{
    public static class SmtpStubServer
    {
        /// <summary>Принимает почту на 127.0.0.1:port и складывает письма в папку folder</summary>
        public static Task Start(int port, string folder, CancellationToken cancellationToken)
        {
            Directory.CreateDirectory(folder);
            var options = new SmtpServerOptionsBuilder()
                .ServerName("localhost")
                .Endpoint(builder => builder.Endpoint(new IPEndPoint(IPAddress.Loopback, port)))
                .Build();
            var services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(new FolderMessageStore(folder));
            return new SmtpServer.SmtpServer(options, services).StartAsync(cancellationToken);
        }

        private class FolderMessageStore : MessageStore
        {
            private readonly string _folder;

            public FolderMessageStore(string folder)
            {
                _folder = folder;
            }

            public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction,
                ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                var name = Path.Combine(_folder, $"{DateTime.Now:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}.eml");
                await using (var file = File.Create(name))
                {
                    foreach (var segment in buffer)
                    {
                        await file.WriteAsync(segment, cancellationToken);
                    }
                }
                return SmtpResponse.Ok;
            }
        }
    }
}
