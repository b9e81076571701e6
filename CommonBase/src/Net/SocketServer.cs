/*
 * Runs one shared TCP listener that reads a newline-terminated UTF-8 line from each connection and
 * passes it, with the socket, to eventTCPRequestEvent subscribers. InitializeManager must run
 * before StartTCPServer for its port to apply; otherwise 8000 is used. A background thread handles
 * connections one at a time, and StopSocketServer ends that thread by stopping the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common.Base;

namespace CommonLib.Net
{
	/// <summary>
	/// コマンド文字列を受け取るTCPサーバです。
	/// </summary>
	public class SocketServer
	{
		public delegate void eventTCPRequest(Socket sc, string recvstr);
		public event eventTCPRequest eventTCPRequestEvent;

		private static SocketServer pInstance = null;
		private LogWriter logger = null;
		private TcpListener listener = null;
		private int port = 8000;

		private SocketServer()
		{
			logger = LogWriter.GetInstance();
		}

		public static SocketServer getInstance()
		{
			if (pInstance == null)
				pInstance = new SocketServer();
			return pInstance;
		}

		public void InitializeManager(int port)
		{
			this.port = port;
		}

		/// <summary>
		/// このマシンの全アドレスで受信を始め、接続ごとの処理はバックグラウンドで行います。
		/// </summary>
		public void StartTCPServer()
		{
			try
			{
				listener = new TcpListener(IPAddress.Any, port);
				listener.Start();
			}
			catch (SocketException ex)
			{
				logger.ErrorLog("StartTCPServer:port=" + port.ToString() + ":" + ex.Message);
				// Null means no listener is running, which StopSocketServer checks.
				listener = null;
				return;
			}
			Thread th = new Thread(new ParameterizedThreadStart(sub_accept));
			th.IsBackground = true;
			th.Start(listener);
		}

		private void sub_accept(object lsn)
		{
			TcpListener tl = (TcpListener)lsn;
			while (true)
			{
				Socket sc = null;
				try
				{
					sc = tl.AcceptSocket();
				}
				catch (Exception)
				{
					return;		// StopSocketServer
				}
				try
				{
					StringBuilder sb = new StringBuilder();
					byte[] buf = new byte[1024];
					int len;
					// Reads 1024-byte chunks until the text holds a newline or the peer closes, so
					// one request may span several reads.
					while (sb.ToString().IndexOf('\n') < 0 && (len = sc.Receive(buf)) > 0)
						sb.Append(Encoding.UTF8.GetString(buf, 0, len));
					// Handlers run on the accept thread before the finally block closes the
					// socket, so any send_reply must happen inside the handler; trailing CR and LF
					// are stripped.
					if (eventTCPRequestEvent != null)
						eventTCPRequestEvent(sc, sb.ToString().TrimEnd('\r', '\n'));
				}
				catch (Exception ex)
				{
					logger.ErrorLog("TCP request:" + ex.Message);
				}
				finally
				{
					sc.Close();
				}
			}
		}

		public void send_reply(Socket sc, string msg)
		{
			sc.Send(Encoding.UTF8.GetBytes(msg + "\r\n"));
		}

		public void StopSocketServer()
		{
			if (listener != null)
			{
				listener.Stop();
				listener = null;
			}
		}
	}
}
