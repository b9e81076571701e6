using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonLib.Net;
using PeriodicTimer;

namespace Tests
{
	/// <summary>Reaches the private members that the forms' own handlers use.</summary>
	public static class Priv
	{
		private const BindingFlags all = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, all).Invoke(o, args);
		}

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, all).GetValue(o);
		}

		public static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, all).SetValue(o, value);
		}

		/// <summary>Runs a control's Click handler as a click on it would.</summary>
		public static void Click(object form, string handler, string button = null)
		{
			Call(form, handler, button == null ? null : Get<object>(form, button), EventArgs.Empty);
		}
	}

	/// <summary>
	/// Answers modal windows (message boxes, dialogs) that the code under test opens on this thread:
	/// each step runs on the next form of the named type that opens.
	/// </summary>
	public class Modal : IDisposable
	{
		private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		private readonly Queue steps = new Queue();
		public int Answered;
		private Exception failure;

		public Modal(params object[] typeAndAction)
		{
			for (int i = 0; i < typeAndAction.Length; i += 2)
				steps.Enqueue(new object[] { typeAndAction[i], typeAndAction[i + 1] });
			timer.Interval = 100;
			timer.Tick += delegate
			{
				if (steps.Count == 0)
					return;
				object[] step = (object[])steps.Peek();
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name == (string)step[0] && f.Visible)
					{
						steps.Dequeue();
						Answered++;
						try
						{
							((Action<Form>)step[1])(f);
						}
						catch (Exception ex)
						{
							failure = ex;
							steps.Clear();
							f.Close();
						}
						return;
					}
				}
			};
			timer.Start();
		}

		public static Action<Form> Result(DialogResult r)
		{
			return f => f.DialogResult = r;
		}

		public void Dispose()
		{
			timer.Dispose();
			if (failure != null)
				throw new Exception("A step on a modal window failed", failure);
		}
	}

	/// <summary>Makes Form1 as Main does, with its TCP server on a port of its own.</summary>
	public static class App
	{
		private static int nextPort = 18700;

		public static string Dir { get { return Application.StartupPath; } }

		public static Form1 NewForm1(out int port)
		{
			port = Interlocked.Increment(ref nextPort);
			localConfigManager.getInstance().setInt("recv_port", port);
			return new Form1();
		}

		public static void Close(Form1 f)
		{
			SocketServer server = SocketServer.getInstance();
			server.StopSocketServer();
			typeof(SocketServer).GetField("eventTCPRequestEvent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(server, null);
			Priv.Set(f, "flg_manual_term", true);
			f.Dispose();
		}

		public static void Pump(Func<bool> until, int ms = 10000)
		{
			for (int i = 0; i < ms / 20 && !until(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		public static string Send(int port, string cmd)
		{
			using (var tc = new System.Net.Sockets.TcpClient("127.0.0.1", port))
			{
				var ns = tc.GetStream();
				byte[] b = System.Text.Encoding.UTF8.GetBytes(cmd + "\r\n");
				ns.Write(b, 0, b.Length);
				return new StreamReader(ns).ReadLine();
			}
		}
	}
}
