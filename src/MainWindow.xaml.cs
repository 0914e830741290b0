/*
 * Drives a multi-channel device over a TCP socket from a WPF window by sending short ASCII command
 * frames and parsing the replies. Btn_ComOpen_Click opens or closes the socket. While it is open,
 * ReceiveMessage runs on thread-pool threads, pushes every received byte into m_pRxBuf and echoes
 * the text to TX_Message. Each low-level command clears m_pRxBuf, writes one frame through SendCmd
 * or SendCmd2, then blocks the UI thread in WaiteCmdFB until an acknowledgement or full reply
 * frame is parsed or about one second passes. The slider and button handlers call these commands
 * with channel numbers 1 to 8 and leave error reporting to the codes logged in TX_Message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace PCSoftware_demo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bytes are queued by ReceiveMessage and consumed by WaiteCmdFB. Each command clears it
        /// before sending. Both threads use it under lock (m_pRxBuf).
        /// </summary>
        private System.Collections.Generic.Queue<byte> m_pRxBuf = new System.Collections.Generic.Queue<byte>(); // 串口返回数据缓冲
        /// <summary>
        /// ReceiveMessage handles a completed read only while this is true.
        /// </summary>
        private bool recStaus = true;
        /// <summary>
        /// True between a successful connect and a disconnect; Btn_ComOpen_Click uses it to choose
        /// between its connect and disconnect branches, and SetAfterClose clears it.
        /// </summary>
        private bool ComPortIsOpen = false;
        /// <summary>
        /// The disconnect branch pumps the dispatcher with DoEvents for as long as this is true,
        /// before it shuts the socket down.
        /// </summary>
        private bool Listening = false;
        /// <summary>
        /// Set before the socket is closed, so the read completion that the close triggers returns
        /// at once instead of reaching EndReceive and reporting a dropped link; a successful
        /// connect sets it back to false.
        /// </summary>
        private bool WaitClose = false;

        /// <summary>
        /// Of these codes, the methods below produce DBS_SUCCEED, DBS_ERR_UNKNOWN (channel mismatch
        /// in ReadIntensity), DBS_ERR_SERIALPORT_UNOPENED (any exception from Send),
        /// DBS_ERR_VERIFY_FAILED, DBS_ERR_COMM_TIMEOUT and DBS_ERR_BACK_DATA. Callers log them as
        /// decimal numbers, so a timeout shows up in TX_Message as 1014.
        /// </summary>
        public const int DBS_SUCCEED = 0;//成功
        public const int DBS_ERR_INVALIDHANDLE = 1001;//非法句柄
        public const int DBS_ERR_UNKNOWN = 1002;//未知错误
        public const int DBS_ERR_INITSERIALPORT_FAILED = 1003;//初始化串口失败
        public const int DBS_ERR_RELEASESERIALPORT_FAILED = 1004;//释放串口失败
        public const int DBS_ERR_SERIALPORT_UNOPENED = 1005;//串口未打开
        public const int DBS_ERR_TURNON_CH_FAILED = 1006;//通道使能失败
        public const int DBS_ERR_TURNOFF_CH_FAILED = 1007;//通道关闭失败
        public const int DBS_ERR_SET_INTENSITY_FAILED = 1008;//设置光强失败
        public const int DBS_ERR_READ_INTENSITY_FAILED = 1009;//读取光强失败
        public const int DBS_ERR_SET_WORKMODE_FAILED = 1010;//设置工作模式失败
        public const int DBS_ERR_READ_WORKMODE_FAILED = 1011;//读取工作模式失败
        public const int DBS_ERR_INVALIDCMD = 1012;//无效串口命令
        public const int DBS_ERR_VERIFY_FAILED = 1013;//校验失败
        public const int DBS_ERR_COMM_TIMEOUT = 1014;//通讯超时
        public const int DBS_ERR_BACK_DATA = 1015;//返回错误串口数据
        public const int DBS_ERR_COMM_TOO_QUICK = 1016;//通讯过快


        /* Definitions for CMD */

        public const int CMD_SET_INTENSITY = 0x03;//设置光强
        /// <summary>
        /// Command codes go out as code + 0x30, so CMD_GET_INTENSITY 0x04 becomes the ASCII byte
        /// '4'. CMD_SET_INTENSITY above is also the command byte that WaiteCmdFB expects in the
        /// reply ReadIntensity waits for.
        /// </summary>
        public const int CMD_GET_INTENSITY = 0x04;//读取光强
        public const int CMD_TURNON_CHANNEL = 0x01;//导通通道
        public const int CMD_TURNOFF_CHANNEL = 0x02;//关闭通道
        public const int CMD_SET_FLUSH_FIRE = 0x07;//闪光灯发光信号
        public const int CMD_SET_TRICK_MODE = 0x08;//设置工作模式
        public const int CMD_SET_FLUSH_TIME = 0x09;//设置闪光灯点亮时间
        public const int CMD_GET_SERIAL_ID = 0x06;//读取串口ID

        /// <summary>
        /// Sent through SendCmd by AdjustStartIntensity, so its command byte is '0'.
        /// </summary>
        public const int CMD_SET_SPECIFIED_DATA = 0x00;//设置上电开机指定数值
        /// <summary>
        /// Same code as CMD_SET_INTENSITY, so both frames carry command byte '3'. They differ only
        /// in the data field: SendCmd2 writes three decimal digits here, while SendCmd writes '0'
        /// plus two hex digits.
        /// </summary>
        public const int CMD_SET_INT_PERIOD = 0x03;//设置闪光灯间隔
        /// <summary>
        /// 0x11 + 0x30 = 0x41, so this command goes out as the byte 'A'.
        /// </summary>
        public const int CMD_SET_CAMERA_DELYA = 0x11;//设置camera的delay时间

        /* Definitions for Trick Mode */

        public const int TRICK_MODE_LEVEL =	0x01;//0电平
        /// <summary>
        /// Trick-mode values travel as the data field of a CMD_SET_TRICK_MODE frame built by
        /// SendCmd, so TRICK_MODE_LEVEL goes out as "01". The mode dialog numbers them differently:
        /// its mode 0 leads to TRICK_MODE_LEVEL and its mode 1 to TRICK_MODE_NORMAL.
        /// </summary>
        public const int TRICK_MODE_NORMAL = 0x00;//常亮
        public const int TRICK_MODE_FLUSH_MS = 0x02;//MS闪光灯
        public const int TRICK_MODE_FLUSH_US = 0x03;//US闪光灯
        /// <summary>
        /// WaiteCmdFB fills this while it parses a reply frame (command, channel, three data
        /// digits, checksum nibbles), and ReadIntensity reads the channel and digits afterwards. It
        /// reflects only the most recent parse and can be left partly overwritten when a parse
        /// stops midway.
        /// </summary>
        tagUsartFrameInfo m_tUsartFrameInfo;
        /// <summary>
        /// Holds seven string properties, each a plain wrapper around its own backing field with no
        /// parsing or validation.
        /// </summary>
        public class customer//设置串口属性
        {
            private string _com;
            public string com
            {
                get { return _com; }
                set { _com = value; }
            }
            private string _com1;//port_name
            public string com1
            {
                get { return _com1; }
                set { _com1 = value; }
            }
            private string _BaudRate;
            public string BaudRate
            {
                get { return _BaudRate; }
                set { _BaudRate = value; }
            }
            private string _Parity;
            public string Parity
            {
                get { return _Parity; }
                set { _Parity = value; }
            }
            private string _ParityValue;
            public string ParityValue
            {
                get { return _ParityValue; }
                set { _ParityValue = value; }
            }
            private string _Dbits;
            public string Dbits
            {
                get { return _Dbits; }
                set { _Dbits = value; }
            }
            private string _Sbits;
            public string Sbits
            {
                get { return _Sbits; }
                set { _Sbits = value; }
            }
        }


        System.Timers.Timer aTimer = new System.Timers.Timer();
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// IPAddress.TryParse replaces this on every connect attempt before Connect is called, so
        /// this initial value never reaches Connect.
        /// </summary>
        IPAddress ipaddress = IPAddress.Parse("192.168.1.200");
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            
        }

        Socket tcpClient;
        /// <summary>
        /// Shared by every read; ReceiveMessage copies the bytes out before it starts the next read
        /// into the same buffer. Each read delivers at most 1024 bytes.
        /// </summary>
        byte[] recBuffer = new byte[1024];
        /// <summary>
        /// Completion callback for the asynchronous socket read. It queues every received byte for
        /// WaiteCmdFB, echoes the text to TX_Message, and re-arms the next read. Once WaitClose is
        /// set, or when the read belongs to an earlier socket, it returns without re-arming.
        /// </summary>
        public void ReceiveMessage(IAsyncResult ar)
        {
            // AsyncState is the socket that was passed to BeginReceive, so a completion from a
            // socket since replaced by a new connection fails this reference check and is dropped.
            if (WaitClose || ar.AsyncState != tcpClient)
                return;
            if (recStaus == true)
            {
                try
                {

                    int length;
                    if (tcpClient.Handle == null)
                    {
                       
                    }
                    // A length of 0 means the controller closed the link, and no further read is
                    // started.
                    length = tcpClient.EndReceive(ar);
                    if (length > 0)
                    {
                        // The lock covers the whole for loop, so neither WaiteCmdFB nor the Clear
                        // calls in the command methods can see a chunk that is only half queued.
                        lock (m_pRxBuf)
                        for (int i = 0; i < length; i++)
                        {
                            m_pRxBuf.Enqueue(recBuffer[i]);
                        }
                        // The decoded text is for display only, while the queue above keeps the
                        // exact bytes for parsing; CR LF puts each received chunk on its own line.
                        string recData = Encoding.Default.GetString(recBuffer, 0, length) + '\r' + '\n';

                        // The callback runs on a thread-pool thread, so the text box has to be
                        // updated through its dispatcher. InvokeAsync does not wait for the UI
                        // thread, which may be in WaiteCmdFB waiting for the rest of a reply.
                        TX_Message.Dispatcher.InvokeAsync(() =>
                        {
                            TX_Message.Text += recData;
                        });

                    }
                    else
                    {
                        MessageBox.Show("网络已断开");
                        return;
                    }

                    // The next read starts only after the bytes are queued and the display update
                    // is posted. The early returns on a zero length, and the exception path, start
                    // no new read, so nothing more arrives until a new connection.
                    tcpClient.BeginReceive(recBuffer, 0, recBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), tcpClient);
                }
                catch
                {
                    // Any exception from EndReceive or BeginReceive lands here, and the read cycle
                    // ends because no new read is started.
                    MessageBox.Show("网络已断开");
                }
            }
        }

        //退出主窗口询问 True : 就关闭，Flase:询问不关闭
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var result = MessageBox.Show("确认是否要退出？", "退出", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.No)
            {
                e.Cancel = true; // 取消关闭
            }
        }
       


        //连接按钮抬起触发事件
        private void Btn_ComOpen_Click(object sender, RoutedEventArgs e)
        {
           
                // Both fields must be non-empty. Malformed IP text leaves ipaddress null, so Connect
                // throws, like a malformed port, and 服务器连接失败 is shown.
                if (TX_IPADDR.Text != "" && TX_IPPORT.Text != "")
                {
                    IPAddress.TryParse(TX_IPADDR.Text, out ipaddress);
                    if (ComPortIsOpen == false)
                    {
                        // A new socket is created only when connecting.
                        tcpClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        try
                        {
                            // Connect is synchronous, so the UI thread stalls until it succeeds or
                            // fails.
                            tcpClient.Connect(ipaddress, Convert.ToInt32(TX_IPPORT.Text));
                        }
                        catch
                        {
                            MessageBox.Show("服务器连接失败。。。");
                            // The failed socket is closed but stays in tcpClient. ComPortIsOpen
                            // remains false, so the next click creates a fresh socket.
                            tcpClient.Close();
                            return;
                        }

                        try
                        {
                            // Connected reflects the outcome of the Connect call just made.
                            if (tcpClient.Connected)
                            {
                                MessageBox.Show("与服务器连接成功");
                                // Passing the socket itself as the state object lets
                                // ReceiveMessage tell its completions apart from those of an older
                                // socket.
                                tcpClient.BeginReceive(recBuffer, 0, recBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveMessage), tcpClient);
                                Btn_ComOpen.Content = "断开";
                                // Clearing WaitClose lets ReceiveMessage process reads again after
                                // an earlier disconnect set it.
                                WaitClose = false;
                                ComPortIsOpen = true;
                            }
                            else
                            {
                                MessageBox.Show("与服务器连接失败");
                            }
                        }
                        catch
                        {
                            MessageBox.Show("检测连接状态出错");
                        }
                    }
                    else
                    {
                        try
                        {
                            
                            // Set first, so ReceiveMessage ignores the read completion that Close
                            // triggers instead of showing the disconnect message.
                            WaitClose = true;
                            // DoEvents runs pending dispatcher work without leaving this handler,
                            // so the window keeps handling input while the loop waits for
                            // Listening to clear.
                            while (Listening)
                            {
                                DispatcherHelper.DoEvents();
                            }
                            // If Shutdown or Close throws, the catch below still closes and
                            // disposes the socket and returns the window to the disconnected
                            // state.
                            tcpClient.Shutdown(SocketShutdown.Both);
                            tcpClient.Close();
                            SetAfterClose();
                           
                        }
                        catch
                        {
                            MessageBox.Show("已断开连接");
                            tcpClient.Close();
                            tcpClient.Dispose();

                            // Unlike the normal path, this one also clears WaitClose before
                            // resetting the button.
                            WaitClose = false;
                            SetAfterClose();
                            return;
                        }
                    
                    }
                }
            
        }

        /// <summary>
        /// Puts the button text and ComPortIsOpen back to the disconnected state, so the next click
        /// takes the connect branch; WaitClose is left as the caller set it.
        /// </summary>
        void SetAfterClose()
        {
            Btn_ComOpen.Content = "连接";
            ComPortIsOpen = false;
        }
    

   

        #region 底层函数
        /// <summary>
        /// Each command method follows the same sequence: clear m_pRxBuf, send one frame, wait with
        /// WaiteCmdFB, and on failure log a tag plus the code to TX_Message. Clearing first drops
        /// bytes left over from an earlier exchange, which could otherwise satisfy the wait early.
        /// The level goes through SendCmd, so only its low byte is sent: SetIntensity(1, 100) sends
        /// "$3106414", where 100 = 0x64 gives "64" and the XOR checksum 0x14 gives "14".
        /// </summary>
        int SetIntensity(int nCH, int nIntensity)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_SET_INTENSITY, nCH, nIntensity);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:488] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            // -1 selects acknowledgement mode in WaiteCmdFB: the first 0x24 byte counts as success
            // and the first 0x26 as a checksum failure.
            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:497] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }


        /// <summary>
        /// Sends two frames in turn: CMD_SET_TRICK_MODE with TRICK_MODE_FLUSH_MS, then
        /// CMD_SET_FLUSH_TIME with nTime. Each must be acknowledged before the next, so a failed
        /// mode frame stops the time from being sent. The queue is cleared only once, before the
        /// first frame, so bytes that arrive after the first acknowledgement are still queued when
        /// the second wait starts.
        /// </summary>
        int SetFlushTimeMS(int nCH, int nTime)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            //1.设置模式
            nRet = SendCmd(CMD_SET_TRICK_MODE, nCH, TRICK_MODE_FLUSH_MS);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:392] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:497] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            //2.发送时间
            nRet = SendCmd(CMD_SET_FLUSH_TIME, nCH, nTime);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:410] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:418] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Sends only the CMD_SET_FLUSH_TIME frame. SendCmd encodes the time as two hex digits of
        /// nTime modulo 256, so 300 goes out as "2C".
        /// </summary>
        int SetFlushTimeUS(int nCH, int nTime)
        {
            int nRet = 0;
            //注意设置模式正确了，直接发送占空比
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_SET_FLUSH_TIME, nCH, nTime);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:439] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:447] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Same command as SetFlushTimeUS, but SendCmd2 writes the time as three decimal digits, so
        /// 250 goes out as "250". Only values from 0 to 999 fit this field.
        /// </summary>
        int SetMixFlushTimeUS(int nCH, int nTime)
        {
            int nRet = 0;
            //注意设置模式正确了，直接发送占空比
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd2(CMD_SET_FLUSH_TIME, nCH, nTime);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:467] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:475] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// CMD_SET_INT_PERIOD shares its code with CMD_SET_INTENSITY, so this frame also begins
        /// "$3". The period goes out as three decimal digits through SendCmd2.
        /// </summary>
        int SetIntFlushPeriod(int nCH, int nTime)
        {
            int nRet = 0;
            //注意设置模式正确了，直接发送占空比
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd2(CMD_SET_INT_PERIOD, nCH, nTime);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:495] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:503] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// The frame's command byte is 'A' (0x11 + 0x30), and the delay follows as three decimal
        /// digits; SetCameraDelay(2, 250) produces "$A2250" followed by the checksum "60".
        /// </summary>
        int SetCameraDelay(int nCH, int nTime)
        {
            int nRet = 0;
            //注意设置模式正确了，直接发送占空比
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd2(CMD_SET_CAMERA_DELYA, nCH, nTime);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:523] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:531] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }


        int SetFlushFire(int nCH)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            // The data is fixed at 0, so "00" follows the channel digit and the fixed '0'.
            nRet = SendCmd(CMD_SET_FLUSH_FIRE, nCH, 0x00);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:553] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:561] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// A CMD_SET_TRICK_MODE frame whose data field reads "00" (TRICK_MODE_NORMAL).
        /// </summary>
        int SetNormalMode(int nCH)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_SET_TRICK_MODE, nCH, TRICK_MODE_NORMAL);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:584] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:592] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Same frame as SetNormalMode, but with TRICK_MODE_LEVEL, so the data field reads "01".
        /// </summary>
        int SetTriggerMode(int nCH)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_SET_TRICK_MODE, nCH, TRICK_MODE_LEVEL);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:613] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:621] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Sends CMD_GET_INTENSITY, but waits for a full reply frame whose command byte is
        /// CMD_SET_INTENSITY, then checks that the reply names the requested channel. The value is
        /// rebuilt from three decimal digits, unlike the hex that SendCmd uses when setting it. The
        /// reply "$3110017" for channel 1 yields digits 1, 0, 0 and an intensity of 100. nIntensity
        /// is written only on success.
        /// </summary>
        int ReadIntensity(int nCH, ref int nIntensity)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_GET_INTENSITY, nCH, 0);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:645] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(CMD_SET_INTENSITY);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:653] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            // A well-formed frame for another channel is rejected with DBS_ERR_UNKNOWN, and both
            // channel numbers are logged.
            if (nCH != m_tUsartFrameInfo.nCH)
            {
                TX_Message.Text += "[LED:439] CH Error:" + nCH.ToString() + '-' + m_tUsartFrameInfo.nCH.ToString() + '\r' + '\n';
                return DBS_ERR_UNKNOWN;
            }
            nIntensity = m_tUsartFrameInfo.nLight3Bit * 100 + m_tUsartFrameInfo.nLight2Bit * 10 + m_tUsartFrameInfo.nLight1Bit;
            return DBS_SUCCEED;
        }


        /// <summary>
        /// With data 0, the frame for channel 1 is "$1100014": command '1', channel '1', the fixed
        /// '0', data "00" and checksum 0x14.
        /// </summary>
        int TurnOnChannel(int nCH)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_TURNON_CHANNEL, nCH, 0);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:689] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:697] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Same frame as TurnOnChannel, but with command byte '2'.
        /// </summary>
        int TurnOffChannel(int nCH)
        {
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_TURNOFF_CHANNEL, nCH, 0);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:720] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:728] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Channel 7 and data 99 go through SendCmd, so the frame begins "$0706" "3": command '0',
        /// channel '7', the fixed '0', then 99 = 0x63 as "63", followed by the checksum.
        /// </summary>
        int AdjustStartIntensity()
        {
            int nCH = 0x07;//全通道
            int nData = 99;//开机光强
            int nRet = 0;
            lock (m_pRxBuf) m_pRxBuf.Clear();
            nRet = SendCmd(CMD_SET_SPECIFIED_DATA, nCH, nData);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:753] SendCmd:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }

            nRet = WaiteCmdFB(-1);
            if (nRet != DBS_SUCCEED)
            {
                TX_Message.Text += "[LED:761] WaiteCmdFB:" + nRet.ToString() + '\r' + '\n';
                return nRet;
            }
            return DBS_SUCCEED;
        }

        /// <summary>
        /// Builds an 8-byte ASCII frame: '$' (0x24), command + 0x30, channel + 0x30, a fixed '0',
        /// the low byte of nData as two uppercase hex digits, then the XOR of those six bytes as
        /// two uppercase hex digits. The 20-byte array is only scratch space, and i = 8 bytes are
        /// sent. Any exception from Send, such as a null tcpClient before the first connect or a
        /// closed socket after a disconnect, shows a message box and returns
        /// DBS_ERR_SERIALPORT_UNOPENED.
        /// </summary>
        public int SendCmd(int nCMD, int nCH, int nData)
        {
            byte[] strSend = new byte[20];

            int i = 0;
            int xor = 0x00;

            //帧头  buf[0]
            strSend[i] = 0x24;
            // The checksum starts from the header byte and folds in each byte through the last
            // data digit; the two checksum characters are not part of it.
            xor = strSend[i];

            //命令类型
            i++;
            strSend[i] = (byte)((nCMD % 256) + 0x30);
            xor ^= strSend[i];

            //命令通道
            i++;
            strSend[i] = (byte)((nCH % 256) + 0x30);
            xor ^= strSend[i];

            //数据H
            i++;
            strSend[i] = 0x30;
            xor ^= strSend[i];
            //数据L
            i++;
            byte temp;
            // nData % 256 keeps only the low byte, so 300 becomes 44 (0x2C) and is sent as '2',
            // 'C'. Nibbles 0 to 9 map to '0' to '9' through +0x30, and 10 to 15 map to 'A' to 'F'
            // through +0x37.
            temp = (byte)((nData % 256) / 16);
            if (temp < 10)
                temp += 0x30;
            else
                temp += 0x37;

            strSend[i] = temp;
            xor ^= strSend[i];

            i++;
            temp = (byte)((nData % 256) % 16);
            if (temp < 10)
                temp += 0x30;
            else
                temp += 0x37;

            strSend[i] = temp;
            xor ^= strSend[i];
            //异或校验
            i++;

            //异或H
            temp = (byte)(xor / 16);
            // Every folded value is a byte, so xor stays between 0 and 255 and xor / 16 is at most
            // 15, which the same nibble-to-hex mapping covers.
            if (temp < 10)
                temp += 0x30;
            else
                temp += 0x37;

            strSend[i++] = temp;

            //异或L
            temp = (byte)(xor % 16);
            if (temp < 10)
                temp += 0x30; 
            else
                temp += 0x37;

            strSend[i++] = temp;


            try
            {
                tcpClient.Send(strSend, i, SocketFlags.None);
            }
            catch
            {
                MessageBox.Show("无法发送数据，原因未知！");
                return DBS_ERR_SERIALPORT_UNOPENED;
            }

            return DBS_SUCCEED;
        }



        /// <summary>
        /// Same layout as SendCmd, except that the three characters after the channel are nData as
        /// decimal hundreds, tens and ones. Only values from 0 to 999 give three ASCII digits; from
        /// 1000 upward the hundreds byte goes past '9'.
        /// </summary>
        int SendCmd2(int nCMD, int nCH, int nData)
        {
            byte[] strSend = new byte[20];

            int i = 0;
            int xor = 0x00;

            //帧头  buf[0]
            strSend[i] = 0x24;
            xor = strSend[i];

            //命令类型
            i++;
            strSend[i] = (byte)((nCMD % 256) + 0x30);
            xor ^= strSend[i];

            //命令通道
            i++;
            strSend[i] = (byte)((nCH % 256) + 0x30);
            xor ^= strSend[i];

            //数据H
            i++;
            // For 250: 250 / 100 = 2 gives '2', (250 / 10) % 10 = 5 gives '5', and 250 % 10 = 0
            // gives '0'.
            strSend[i] = (byte)((nData / 100) + 0x30);
            xor ^= strSend[i];
            //数据L
            i++;

            strSend[i] = (byte)(((nData / 10) % 10) + 0x30);
            xor ^= strSend[i];

            i++;

            strSend[i] = (byte)((nData % 10) + 0x30);
            xor ^= strSend[i];

            //异或校验
            i++;
            byte temp = (byte)(xor / 16);
            if (temp < 10)
                temp += 0x30;
            else
                temp += 0x37;

            strSend[i++] = temp;

            temp = (byte)(xor % 16);
            if (temp < 10)
                temp += 0x30;
            else
                temp += 0x37;

            strSend[i++] = temp;


            try
            {
                tcpClient.Send(strSend, i, SocketFlags.None);
            }
            catch
            {
                MessageBox.Show("无法发送数据，原因未知！");
                return DBS_ERR_SERIALPORT_UNOPENED;
            }

            return DBS_SUCCEED;
        }

        /// <summary>
        /// Runs on the caller's thread, here the UI thread, and takes one byte from m_pRxBuf per
        /// pass. With nCMD == -1 it only looks for an acknowledgement byte. Otherwise it parses a
        /// full reply frame ('$', command + 0x30, channel digit, three decimal digits, two hex
        /// checksum digits) into m_tUsartFrameInfo. Bytes after the accepted frame stay queued
        /// until the next command clears the queue.
        /// </summary>
        int WaiteCmdFB(int nCMD)
        {
            int nStep = 0;
            byte nByte = 0x00;
            int nTimeCount = 0;
            byte[] nBuf = new byte[10];
            while (true)
            {
                // While this sleeps the UI thread is blocked, so TX_Message updates posted by
                // ReceiveMessage appear only after the wait ends.
                System.Threading.Thread.Sleep(10);

                nTimeCount++;
                // The counter counts every pass, not just idle ones, so a call allows at most 100
                // dequeues and about one second of sleeping. An 8-byte reply takes at least 80 ms,
                // and more than 92 stray bytes ahead of it cause a timeout.
                if (nTimeCount > 100)
                {
                    return DBS_ERR_COMM_TIMEOUT;
                }

                // The lock is held only for the count check and one Dequeue, so ReceiveMessage can
                // keep queuing during the sleeps.
                lock (m_pRxBuf)
                {
                    if (m_pRxBuf.Count <= 0)
                    {
                        continue;
                    }
                    nByte = m_pRxBuf.Dequeue();
                }
                switch (nStep)
                {
                    case 0://判断帧头
                        // In acknowledgement mode every byte other than 0x24 and 0x26 is
                        // discarded, so the first '$', including the header of a full reply frame,
                        // counts as success.
                        if (nCMD == -1)
                        {
                            if (nByte == 0x24)//校验通过
                            {
                                return DBS_SUCCEED;
                            }
                            else if (nByte == 0x26)	//校验失败
                            {
                                return DBS_ERR_VERIFY_FAILED;
                            }
                        }
                        else if (nByte == 0x24)
                        {
                            // nBuf keeps the header, command, channel and three data bytes, so
                            // step 7 can recompute the checksum.
                            nBuf[0] = nByte;
                            nStep = 1;
                        }
                        break;
                    case 1://判断命令
                        // On a mismatch the byte is dropped and the search restarts at step 0 with
                        // the next byte, so a '$' in this position is not taken as a new header.
                        if (nByte != (nCMD + 0x30))
                        {
                            nStep = 0;
                        }
                        else
                        {
                            nBuf[1] = nByte;
                            if (nCMD != CMD_GET_SERIAL_ID)
                            {
                                nStep = 2;
                            }
                            else
                            {
                                nStep = 11;
                                m_tUsartFrameInfo.nCmd = (byte)nCMD;
                            }
                        }
                        break;
                    case 2://判断通道
                        // A byte at or above 0x3A (':') restarts the search; otherwise nByte -
                        // 0x30 becomes the channel, so '3' gives 3.
                        if (nByte - 0x30 >= 10)
                        {
                            nStep = 0;
                        }
                        else
                        {
                            nBuf[2] = nByte;
                            nStep = 3;
                            m_tUsartFrameInfo.nCH = (byte)(nByte - 0x30);
                        }
                        break;
                    case 3: //判断数据1
                        // Unlike steps 0 to 2, a bad byte in a data or checksum position ends the
                        // wait at once with DBS_ERR_BACK_DATA instead of restarting the search.
                        // The three digits are hundreds, tens and ones, in the order ReadIntensity
                        // combines them.
                        if (nByte >= 0x30 && nByte <= 0x39)
                        {
                            m_tUsartFrameInfo.nLight3Bit = (byte)(nByte - 0x30);
                        }
                        else
                        {
                            return DBS_ERR_BACK_DATA;
                        }
                        nBuf[3] = nByte;
                        nStep = 4;
                        break;
                    case 4:	//判断数据2
                        if (nByte >= 0x30 && nByte <= 0x39)
                        {
                            m_tUsartFrameInfo.nLight2Bit = (byte)(nByte - 0x30);
                        }
                        else
                        {
                            return DBS_ERR_BACK_DATA;
                        }
                        nBuf[4] = nByte;
                        nStep = 5;
                        break;
                    case 5:	//判断数据3
                        if (nByte >= 0x30 && nByte <= 0x39)
                        {
                            m_tUsartFrameInfo.nLight1Bit = (byte)(nByte - 0x30);
                        }
                        else
                        {
                            return DBS_ERR_BACK_DATA;
                        }
                        nBuf[5] = nByte;
                        nStep = 6;
                        break;
                    case 6:	//判断校验H
                        // Checksum digits must be uppercase hex: '0' to '9' give 0 to 9 and 'A' to
                        // 'F' give 10 to 15, and lowercase letters are rejected.
                        if (nByte >= 0x30 && nByte <= 0x39)
                        {
                            m_tUsartFrameInfo.nXORHBit = (byte)(nByte - 0x30);
                        }
                        else if (nByte >= 0x41 && nByte <= 0x46)
                        {
                            m_tUsartFrameInfo.nXORHBit = (byte)(nByte - 0x41 + 0x0a);
                        }
                        else
                        {
                            return DBS_ERR_BACK_DATA;
                        }
                        nStep = 7;
                        break;
                    case 7:	//判断校验L
                        if (nByte >= 0x30 && nByte <= 0x39)
                        {
                            m_tUsartFrameInfo.nXORLBit = (byte)(nByte - 0x30);
                        }
                        else if (nByte >= 0x41 && nByte <= 0x46)
                        {
                            m_tUsartFrameInfo.nXORLBit = (byte)(nByte - 0x41 + 0x0a);
                        }
                        else
                        {
                            return DBS_ERR_BACK_DATA;
                        }
                        // Recomputes the XOR over the six stored bytes and compares it with the
                        // received two-digit value; for "$3110017" both sides are 0x17.
                        int xor = nBuf[0];
                        for (int i = 1; i < 6; i++)
                        {
                            xor ^= nBuf[i];
                        }
                        int xor1 = (m_tUsartFrameInfo.nXORHBit * 0x10) + m_tUsartFrameInfo.nXORLBit;
                        if (xor1 != xor)
                        {
                            return DBS_ERR_VERIFY_FAILED;//校验失败
                        }
                        return DBS_SUCCEED;

                    default:
                        break;
                }
            }
        }
        #endregion


        #region 事件
        /// <summary>
        /// Each slider change sends a SetIntensity frame and blocks the UI thread until the
        /// acknowledgement arrives or the one-second timeout passes. The int cast truncates the
        /// slider's double value, and the return code is not checked here.
        /// </summary>
        private void SL_CH1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(1, (int)SL_CH1.Value);
        }

        private void Btn_CH1_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(1);
        }

        private void Btn_CH1_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(1);
        }

        private void Btn_CH1_Read_Click(object sender, RoutedEventArgs e)
        {
            // The box changes only when the read succeeds; a failure is logged in TX_Message.
            int temp = 0;
            if (ReadIntensity(1, ref temp) == DBS_SUCCEED)
                TX_CH1.Text = temp.ToString();
        }

        private void Btn_CH1_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(1);
        }

        /// <summary>
        /// The dialog is modal. Only when its mUpdata is true does its mode choose the command for
        /// this channel: 0 SetTriggerMode, 1 SetNormalMode, 2 SetFlushTimeMS and 3 SetFlushTimeUS,
        /// the last two with its FlusTime; any other value sends nothing. The handlers for channels
        /// 2 to 8 repeat this with their own channel number.
        /// </summary>
        private void Btn_CH1_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(1);
                        break;
                    case 1:
                        SetNormalMode(1);
                        break;
                    case 2:
                        SetFlushTimeMS(1, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(1, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void SL_CH2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(2, (int)SL_CH2.Value);
        }

        private void Btn_CH2_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(2);
        }

        private void Btn_CH2_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(2);
        }

        private void Btn_CH2_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(2, ref temp) == DBS_SUCCEED)
                TX_CH2.Text = temp.ToString();
        }

        private void Btn_CH2_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(2);
        }

        private void Btn_CH2_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(2);
                        break;
                    case 1:
                        SetNormalMode(2);
                        break;
                    case 2:
                        SetFlushTimeMS(2, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(2, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void SL_CH3_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(3, (int)SL_CH3.Value);
        }

        private void Btn_CH3_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(3);
        }

        private void Btn_CH3_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(3);
        }

        private void Btn_CH3_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(3, ref temp) == DBS_SUCCEED)
                TX_CH3.Text = temp.ToString();
        }

        private void Btn_CH3_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(3);
        }

        private void Btn_CH3_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(3);
                        break;
                    case 1:
                        SetNormalMode(3);
                        break;
                    case 2:
                        SetFlushTimeMS(3, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(3, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Channels 4 to 8 use the same calls as channels 1 to 3 and differ only in the channel
        /// number passed.
        /// </summary>
        private void SL_CH4_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(4, (int)SL_CH4.Value);
        }
        private void SL_CH5_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(5, (int)SL_CH5.Value);
        }
        private void SL_CH6_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(6, (int)SL_CH6.Value);
        }
        private void SL_CH7_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(7, (int)SL_CH7.Value);
        }
        private void SL_CH8_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetIntensity(8, (int)SL_CH8.Value);
        }

        private void Btn_CH4_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(4);
        }

        private void Btn_CH5_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(5);
        }

        private void Btn_CH6_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(6);
        }

        private void Btn_CH7_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(7);
        }

        private void Btn_CH8_Open_Click(object sender, RoutedEventArgs e)
        {
            TurnOnChannel(8);
        }

        private void Btn_CH4_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(4);
        }

        private void Btn_CH5_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(5);
        }

        private void Btn_CH6_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(6);
        }

        private void Btn_CH7_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(7);
        }

        private void Btn_CH8_Close_Click(object sender, RoutedEventArgs e)
        {
            TurnOffChannel(8);
        }

        private void Btn_CH4_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(4, ref temp) == DBS_SUCCEED)
                TX_CH4.Text = temp.ToString();
        }
        private void Btn_CH5_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(5, ref temp) == DBS_SUCCEED)
                TX_CH5.Text = temp.ToString();
        }
        private void Btn_CH6_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(6, ref temp) == DBS_SUCCEED)
                TX_CH6.Text = temp.ToString();
        }
        private void Btn_CH7_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(7, ref temp) == DBS_SUCCEED)
                TX_CH7.Text = temp.ToString();
        }
        private void Btn_CH8_Read_Click(object sender, RoutedEventArgs e)
        {
            int temp = 0;
            if (ReadIntensity(8, ref temp) == DBS_SUCCEED)
                TX_CH8.Text = temp.ToString();
        }

        private void Btn_CH4_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(4);
        }
        private void Btn_CH5_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(5);
        }
        private void Btn_CH6_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(6);
        }
        private void Btn_CH7_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(7);
        }
        private void Btn_CH8_TRIG_Click(object sender, RoutedEventArgs e)
        {
            SetFlushFire(8);
        }

        private void Btn_CH4_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(4);
                        break;
                    case 1:
                        SetNormalMode(4);
                        break;
                    case 2:
                        SetFlushTimeMS(4, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(4, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void Btn_CH5_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(5);
                        break;
                    case 1:
                        SetNormalMode(5);
                        break;
                    case 2:
                        SetFlushTimeMS(5, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(5, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void Btn_CH6_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(6);
                        break;
                    case 1:
                        SetNormalMode(6);
                        break;
                    case 2:
                        SetFlushTimeMS(6, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(6, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void Btn_CH7_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(7);
                        break;
                    case 1:
                        SetNormalMode(7);
                        break;
                    case 2:
                        SetFlushTimeMS(7, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(7, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        private void Btn_CH8_MODE_Click(object sender, RoutedEventArgs e)
        {
            ModWindow child = new ModWindow();

            child.Owner = this;

            child.ShowDialog();
            if (child.mUpdata == true)
            {
                switch (child.mode)
                {
                    case 0:
                        SetTriggerMode(8);
                        break;
                    case 1:
                        SetNormalMode(8);
                        break;
                    case 2:
                        SetFlushTimeMS(8, child.FlusTime);
                        break;
                    case 3:
                        SetFlushTimeUS(8, child.FlusTime);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// DoEvents pushes a nested dispatcher frame and queues ExitFrames at Background priority,
        /// so pending operations of higher priority, such as input and rendering, run before the
        /// frame ends and the call returns.
        /// </summary>
        public static class DispatcherHelper
        {
            [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            public static void DoEvents()
            {
                DispatcherFrame frame = new DispatcherFrame();
                // CurrentDispatcher is the dispatcher of the calling thread, so this pumps the UI
                // queue only when called on the UI thread, as the disconnect branch does.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new DispatcherOperationCallback(ExitFrames), frame);
                // PushFrame throws InvalidOperationException when the dispatcher cannot run a
                // nested frame, for example while it is shutting down or while its processing is
                // disabled. The exception is swallowed, and DoEvents returns without pumping.
                try { System.Windows.Threading.Dispatcher.PushFrame(frame); }
                catch (InvalidOperationException)
                {
                }
            }

            /// <summary>
            /// Setting Continue to false makes PushFrame return once this callback has run.
            /// </summary>
            private static object ExitFrames(object frame)
            {
                ((DispatcherFrame)frame).Continue = false;

                return null;
            }
        }
    }

}
