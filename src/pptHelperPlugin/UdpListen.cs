using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace pptHelperPlugin
{
    public class UdpListen : IMessageSender
    {
        public delegate void recvdJsonCommand(JObject command);
        public event recvdJsonCommand onRecvedJsonCommand;

        public delegate void recvdStringCommand(string command);
        public event recvdStringCommand onRecvedStringCommand;

        UdpClient cli = new UdpClient();

        
        public UdpListen()
        {
            // ReuseAddress must be set before Bind so that other sockets can bind the same
            // loopback port 23333.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 23333));
            cli.Client = socket;
            // Receive callbacks run on thread-pool threads, so handlers must not assume the UI
            // thread.
            cli.BeginReceive(recvCommand, cli);
        }

        public void sendCommand(JObject command) {
            if (command != null) {
                sendCommand(JsonConvert.SerializeObject(command));
            }
        }

        public void sendCommand(string command)
        {
            try
            {
                lock (cli)
                {
                    // Encoding.Default is the ANSI code page, so the peer must decode with the
                    // same page. Send failures are dropped. UDP_SEND_ADDRESS replaces the
                    // broadcast address where it is set.
                    var sendBuffer = Encoding.Default.GetBytes(command);
                    var address = Environment.GetEnvironmentVariable("UDP_SEND_ADDRESS") ?? "255.255.255.255";
                    cli.Send(sendBuffer, sendBuffer.Length, address, 23333);
                }
            }
            catch (Exception)
            {
            }
        }

        protected void recvCommand(IAsyncResult ar)
        {
            UdpClient udpClient = (UdpClient)ar.AsyncState;

            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 2333);

            //实际接收的数据  
            Byte[] receiveBytes = udpClient.EndReceive(ar, ref remote);

            //转换字节到字符串  
            string returnData = Encoding.Default.GetString(receiveBytes);

            try
            {
                // Every datagram is tried as JSON and then also passed as a raw string, so both
                // handlers see it. Text that is not JSON only writes a console message.
                var messageInfo = JsonConvert.DeserializeObject<JObject>(returnData);
                onRecvedJsonCommand?.Invoke(messageInfo);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            try
            {
                onRecvedStringCommand?.Invoke(returnData);
            }
            catch (Exception)
            {
            }

            // Re-armed after handling, so datagrams are taken one at a time.
            cli.BeginReceive(recvCommand, cli);
        }
    }
}
