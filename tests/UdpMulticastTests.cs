/*
 * Tests the static UdpMulticast client on the real network stack. Joining keeps retrying in the
 * background after a busy port or a missing multicast route, and sent data loops back from the
 * group. Tests share that static state, so each starts with Init and ends with Close.
 */
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using 基站配置工具;

public class UdpMulticastTests
{
    static bool WaitConnected(int ms)
    {
        // Polls every 100 ms for at most ms/100 rounds, so 8000 gives 80 sleeps.
        for (int i = 0; i < ms / 100 && !UdpMulticast.ConnectFlag; i++) Thread.Sleep(100);
        return UdpMulticast.ConnectFlag;
    }

    static bool Init(int ms)
    {
        // Clears the flag left by an earlier test so the wait can't pass on stale state.
        UdpMulticast.ConnectFlag = false;
        UdpMulticast.Init();
        return WaitConnected(ms);
    }

    static void Route(string verb)
    {
        Process.Start("ip", "route " + verb + " 224.0.0.0/4 dev lo").WaitForExit();
    }

    [Fact]
    public void JoinRetriesWhilePortIsBusy()
    {
        bool early;
        // Port 6068 stays held through the first wait; Init isn't called again, so only a
        // background retry can connect afterwards.
        using (UdpClient holder = new UdpClient(6068))
        {
            early = Init(1000);
        }
        Assert.False(early);
        Assert.True(WaitConnected(8000));
        Assert.True(UdpMulticast.Close());
    }

    [Fact]
    public void JoinRecoversAfterFailedGroupJoin()
    {
        Route("del");
        bool early = Init(1000);
        Route("add");
        Assert.False(early);
        Assert.True(WaitConnected(8000));
        Assert.True(UdpMulticast.Close());
    }

    [Fact]
    public void SendReachesGroup()
    {
        Assert.True(Init(8000));
        byte[] sent = Encoding.UTF8.GetBytes("基站");
        Assert.True(UdpMulticast.SendData(sent));
        Assert.True(UdpMulticast.GetRecvData(out byte[] buf));
        Assert.Equal(sent, buf);
        Assert.True(UdpMulticast.Close());
    }

    [Fact]
    public void ReceiveTimesOutEmpty()
    {
        Assert.True(Init(8000));
        Stopwatch watch = Stopwatch.StartNew();
        Assert.False(UdpMulticast.GetRecvData(out byte[] buf));
        Assert.Empty(buf);
        // Bracketing 1.9–3 s checks the receive waits about two seconds before failing.
        Assert.InRange(watch.ElapsedMilliseconds, 1900, 3000);
        Assert.True(UdpMulticast.Close());
    }

    [Fact]
    public void CloseEndsSendAndReceive()
    {
        Assert.True(Init(8000));
        Assert.True(UdpMulticast.Close());
        Assert.False(UdpMulticast.SendData(new byte[] { 1 }));
        Assert.False(UdpMulticast.GetRecvData(out byte[] buf));
    }
}
