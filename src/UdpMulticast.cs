using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace 基站配置工具
{
    public static class UdpMulticast
    {
        static UdpClient client = null;
        static IPEndPoint multicast = null;
        static readonly object objlock = new object();
        public static void Init()
        {
            Thread connectThread = new Thread(new ThreadStart(Connect));
            connectThread.Start();
        }
        private static void Connect()
        {
            bool bConnected = false;

            while (bConnected == false)
            {
                try
                {
                    client = new UdpClient(6068);
                    //设置接收等待超时为2秒
                    client.Client.ReceiveTimeout = 2000;
                    client.JoinMulticastGroup(IPAddress.Parse("224.1.1.200"));

                    //建立一个传送组播消息的终端
                    multicast = new IPEndPoint(IPAddress.Parse("224.1.1.200"), 6068);
                    bConnected = true;
                    ConnectFlag = true;
                }
                catch
                {
                    // Closes a client that bound the port but failed later, so the port is free
                    // for the next attempt.
                    client?.Close();
                    ConnectFlag = false;
                    Thread.Sleep(3000);
                    continue;
                }
            }
        }

        /// <summary>
        /// Written only by the connect thread; true once the socket is bound and has joined the
        /// group.
        /// </summary>
        public static bool ConnectFlag = false;

        /// <summary>
        /// 发送数据
        /// </summary>
        public static bool SendData(byte[] data)
        {
            try
            {
                client.Send(data, data.Length, multicast);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 接收数据
        /// </summary>
        public static bool GetRecvData(out byte[] buf)
        {
            try
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                // Blocks for up to the two-second receive timeout; a timeout throws and is
                // reported as an empty buffer with false.
                buf = client.Receive(ref remote);
                return true;
            }
            catch
            {
                buf = new byte[0];
                return false;
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public  static bool Close()
        {
            try
            {
                client.Close();
                return true;
            }
            catch 
            {
                return false;
            }
        }
    }
}
