/*
 * Sends each argument to the group as UTF-8, printing any reply, after waiting up to 8 s to
 * connect.
 */
#:project ../src/UdpMulticast.csproj
using System.Text;
using 基站配置工具;

UdpMulticast.Init();
for (int i = 0; i < 80 && !UdpMulticast.ConnectFlag; i++) Thread.Sleep(100);
foreach (string arg in args)
{
    UdpMulticast.SendData(Encoding.UTF8.GetBytes(arg));
    if (UdpMulticast.GetRecvData(out byte[] buf))
        Console.WriteLine(Encoding.UTF8.GetString(buf));
}
UdpMulticast.Close();
