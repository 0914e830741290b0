// A stand-in for the LED controller device, not the device itself. It serves the frames that
// MainWindow's SendCmd writes over TCP on 127.0.0.1 and answers as WaiteCmdFB expects; the
// channels' state is kept in memory only.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
namespace LedController
{
    class Program
    {
        static int[] intensity = new int[256];//光强, by channel character
        static bool[] turnedOn = new bool[256];
        static int[] mode = new int[256];
        static int[] flushTime = new int[256];

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("LED controller stand-in listening on 127.0.0.1:" + port);
            // One connection at a time: the next one waits in the backlog until this one closes.
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("connection opened: " + client.Client.RemoteEndPoint);
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (IOException)
                    {
                    }
                    Console.WriteLine("connection closed");
                }
            }
        }

        static void Serve(NetworkStream stream)
        {
            byte[] frame = new byte[8];
            while (true)
            {
                int nByte = stream.ReadByte();
                if (nByte < 0)
                    return;
                if (nByte != 0x24)
                    continue;
                frame[0] = 0x24;
                for (int i = 1; i < 8; i++)
                {
                    nByte = stream.ReadByte();
                    if (nByte < 0)
                        return;
                    frame[i] = (byte)nByte;
                }
                string text = Encoding.Latin1.GetString(frame);
                string answer;
                Console.WriteLine(text + " " + Handle(text, out answer));
                byte[] reply = Encoding.ASCII.GetBytes(answer);
                stream.Write(reply, 0, reply.Length);
            }
        }

        /// <summary>
        /// Carries out one frame, sets the answer to send back, and returns what it did.
        /// </summary>
        static string Handle(string text, out string answer)
        {
            int data;
            if (text.Substring(6, 2) != Xor(text.Substring(0, 6))
                || !int.TryParse(text.Substring(3, 3), System.Globalization.NumberStyles.AllowHexSpecifier, null, out data))
            {
                answer = "&";
                return "rejected";
            }
            int nCmd = text[1] - 0x30;
            char nCH = text[2];
            string channel = "CH" + nCH;
            answer = "$";
            switch (nCmd)
            {
                case 1:
                    turnedOn[nCH] = true;
                    return channel + " on";
                case 2:
                    turnedOn[nCH] = false;
                    return channel + " off";
                case 3:
                    intensity[nCH] = data;
                    return channel + " intensity " + data;
                case 4:
                    // The reply carries command '3' and the intensity as three decimal digits.
                    string body = "$3" + nCH + intensity[nCH].ToString("D3");
                    answer = body + Xor(body);
                    return channel + " read " + intensity[nCH] + " -> " + answer;
                case 7:
                    return channel + " flash fired" + (turnedOn[nCH] ? "" : " (channel off)");
                case 8:
                    mode[nCH] = data;
                    return channel + " mode " + data;
                case 9:
                    flushTime[nCH] = data;
                    return channel + " flash time " + data;
                default:
                    return "command " + text[1] + " " + channel;
            }
        }

        /// <summary>
        /// The XOR of the characters as two uppercase hex digits, as the frames carry it.
        /// </summary>
        static string Xor(string part)
        {
            int xor = 0;
            foreach (char c in part)
            {
                xor ^= c;
            }
            return xor.ToString("X2");
        }
    }
}
