/*
 * Sends one action to the viewer server over a local named pipe and turns the reply into a typed
 * response. Each DoAction call opens a fresh pipe and connects within one second. It then writes
 * an ActionPacket, reads one length-prefixed UTF-8 string and deserializes that string as JSON.
 * Any failure during the exchange reaches the caller as a ViewerApiException.
 */
using Drasavo.ADPSDK.ADSD.Common;
using Drasavo.ADPSDK.ADSD.Common.Models.Responses;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Text.Json;

namespace Drasavo.ADPSDK.ADSD.Client
{
    internal class NamedPipeClient
    {
        private System.Threading.CancellationTokenSource? _cancellationTokenSource;

        internal NamedPipeClient()
        {
        }

        internal T DoAction<T>(string action, IEnumerable<string> args)
            where T : ViewerApiResponse
        {
            using var pipe = new NamedPipeClientStream(
                ".",
                Common.Constants.PipeName,
                PipeDirection.InOut, PipeOptions.None,
                TokenImpersonationLevel.Anonymous);

            try
            {
                Connect(pipe);

                // leaveOpen keeps the pipe open when the reader is disposed, because the pipe's
                // own using statement disposes it.
                using var reader = new BinaryReader(pipe, Encoding.UTF8, leaveOpen: true);

                var ap = new ActionPacket(action, args);

                ap.Write(pipe);

                // BinaryReader.ReadString expects a 7-bit encoded length before the UTF-8 bytes. A
                // JSON body of the literal null deserializes to null, which the check below
                // handles.
                var response = JsonSerializer.Deserialize<T>(reader.ReadString());

                if(response is null)
                {
                    throw new ViewerApiException("Malformed response from server");
                }
                else
                {
                    return response;
                }
            }
            catch(EndOfStreamException ex)
            {
                throw new ViewerApiException("Unexpected disconnection from the Viewer Server.", ex);
            }
            catch(Exception ex)
            {
                throw new ViewerApiException("An error occurred", ex);
            }
        }

        private void Connect(NamedPipeClientStream pipe)
        {
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();

            // The viewer has one second to accept; if its pipe is not listening by then the
            // connect fails.
            pipe.ConnectAsync(1000, _cancellationTokenSource.Token).Wait();
        }
    }
}
