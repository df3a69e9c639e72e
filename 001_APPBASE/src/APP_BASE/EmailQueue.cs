/*
 * Queues outgoing mails and sends them in the background, retrying failed sends. AddToQueue puts a
 * MailData into a list kept sorted by send time, then starts a thread that drains the whole list.
 * During a drain, each item sends, puts itself back if it is not yet due, or reschedules itself
 * after a failure. After draining, the earliest remaining item decides whether to drain again at
 * once or to arm one shared one-shot timer for when it falls due. _queueLock guards the list and
 * the timer, and _sendingLock lets only one drain run at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalviRen;

namespace Bet.AppBase
{
	public class EmailQueue
	{
		#region protected static members
		/// <summary>
		/// With 3 hops and 180 s between them, a failing mail is tried at about 0 s, 180 s and 360
		/// s. After the third attempt it is reported.
		/// </summary>
		protected const int maxHops = 3;
		protected const int hopsInterval = 180; //doba v sekundach

		protected static InnerMailQueue _queue;
		protected static Timer _queueTimer;

		protected static object _queueLock;
		protected static object _sendingLock;
		#endregion

		static EmailQueue()
		{
			_queueLock = new object();
			_sendingLock = new object();

			_queue = new InnerMailQueue();
			_queueTimer = null;
		}

		public static void AddToQueue(Mail m, SmtpServerDefinition server)
		{
			AddToQueue(m, server, null, null);
		}

		public static void AddToQueue(Mail m, SmtpServerDefinition server, EmailEventHandler sentCalback, object itemData)
		{
			Add(new MailData(m, server, sentCalback, itemData));

			// Each add starts a drain thread. If another drain holds the sending lock, this thread
			// returns at once, and the running drain picks up the new item when it checks the
			// first item after finishing.
			Thread t = new Thread(new ThreadStart(SendAllQueued));
			t.Start();

		}

		/// <summary>
		/// Sends on the caller's thread with no queue, retry or callback, so anything server.Send
		/// throws reaches the caller.
		/// </summary>
		public static void AddDirect(Mail m, SmtpServerDefinition server)
		{
			server.Send(m);
		}

		#region protected static members
		protected static void Add(MailData mailData)
		{
			lock (_queueLock)
			{
				// The list is re-sorted after every insert, so element 0 is always the mail with
				// the earliest timeToSend.
				_queue.AddAndSort(mailData);
			}
		}

		/// <summary>
		/// This signature matches TimerCallback, so the shared timer can start a normal, non-forced
		/// drain.
		/// </summary>
		protected static void SendAllQueued(object o)
		{
			SendAllQueued(false);
		}

		protected static void SendAllQueued()
		{
			SendAllQueued(false);
		}
		/// <summary>
		/// When immediately is true, the drain waits for the sending lock and sends every mail
		/// whatever its due time, with no rescheduling afterwards. When it is false, the drain runs
		/// only if no other drain is active.
		/// </summary>
		protected static void SendAllQueued(bool immediately)
		{
			try
			{
				if (immediately)
				{
					lock (_sendingLock)
					{
						foreach (MailData md in GetQueue())
						{
							md.Send(immediately);
						}
					}
				}
				else
				{


					if (Monitor.TryEnter(_sendingLock))
					{
						try
						{
							foreach (MailData md in GetQueue())
							{
								md.Send(immediately);
							}
						}
						finally
						{
							Monitor.Exit(_sendingLock);
						}
					}
					else
					{
						return;
					}



					//zjisti, jestli je pripravena k odeslani dalsi zprava
					bool send = false;
					lock (_queueLock)
					{
						// Only the earliest mail is checked. If it is already due, the drain
						// repeats; otherwise the timer is set for it.
						MailData md = _queue.GetFirstItem();

						if (md != null)
						{
							DateTime n = DateTime.Now;

							if (md.timeToSend <= n)
							{
								send = true;
							}
							else
							{
								if (_queueTimer == null)
								{
									_queueTimer = new Timer(SendAllQueued, null, Timeout.Infinite, Timeout.Infinite);
								}
								// If the earliest mail is due in 180 s, ts is 181 s and the timer
								// fires once after 181000 ms. The Infinite period keeps the timer
								// from repeating.
								TimeSpan ts = md.timeToSend - n + TimeSpan.FromSeconds(1);
								_queueTimer.Change((int)ts.TotalMilliseconds, Timeout.Infinite);
							}
						}
					}

					//je-li, posli jeste jednou
					if (send)
					{
						// Runs again after both locks are released. This repeats while mails keep
						// becoming due during sending.
						SendAllQueued();
					}
				}

			}
			catch (Exception e)
			{
				try
				{
					// Any exception from a drain is logged here instead of escaping the thread or
					// timer callback. An exception thrown while logging is swallowed.
					ErrorStruct es = new ErrorStruct(ErrType.System, "chyba v mailove fronte", "", e);
					es.EnsureLogOptions();
					es.logOptions.directEmailSending = true;
					ErrorUtils.EvidujChybu(es);
				}
				catch {
				}
			}
		}

		/// <summary>
		/// The snapshot and the clear happen in one locked step. Mails are then sent outside
		/// _queueLock, and anything Send re-adds lands in the emptied list rather than in the array
		/// being iterated.
		/// </summary>
		protected static MailData[] GetQueue()
		{
			MailData[] r = null;
			lock (_queueLock)
			{
				r = _queue.GetAllItems();
				_queue.Clear();
			}
			return r;
		}
		#endregion

		#region structs


		protected class InnerMailQueue
		{
			protected List<MailData> _q;

			public int Count
			{
				get { return _q.Count; }
			}

			public void AddAndSort(MailData m)
			{
				_q.Add(m);
				_q.Sort();
			}

			public MailData GetFirstItem()
			{
				if (_q.Count == 0)
				{ return null; }

				return (_q[0]);
			}

			public MailData[] GetAllItems()
			{
				return _q.ToArray();
			}

			public void Clear()
			{
				_q.Clear();
			}


			public InnerMailQueue()
			{
				_q = new List<MailData>();
			}

			/// <summary>
			/// On finalization, whatever is still queued is sent with immediately set, ignoring due
			/// times.
			/// </summary>
			~InnerMailQueue()
			{
				SendAllQueued(true);
			}
		}

		/// <summary>
		/// Holds one queued mail with its server, callback, caller data, attempt count and the
		/// earliest time it may be sent. Ordering compares only timeToSend.
		/// </summary>
		protected class MailData : IComparable<MailData>
		{
			public Mail mail;
			public SmtpServerDefinition server;
			public object itemData;
			public EmailEventHandler sentCallback;

			public int hops;
			public DateTime timeToSend;

			protected MailData()
			{
				hops = 0;
				timeToSend = DateTime.Now;
			}

			public MailData(Mail m, SmtpServerDefinition server, EmailEventHandler sentCallback, object itemData)
				: this()
			{

				mail = m;
				this.server = server;

				this.sentCallback = sentCallback;
				this.itemData = itemData;
			}

			public void Send(bool immediately)
			{
				// A mail that is not yet due goes back into the queue without counting an attempt.
				if (timeToSend > DateTime.Now && !immediately)
				{
					Add(this);
					WriteLog("zarazeno zpet do fronty, nenastal cas");
					return;
				}
				Exception e = null;
				// The attempt is counted before sending, so the first failure sees hops = 1.
				hops++;

				try
				{
					WriteLog("pokud o odeslani");
					server.Send(this.mail);

				}
				catch (Exception ex)
				{
					e = ex;
				}

				if (e == null)
				{
					WriteLog("odeslano uspesne");
				}
				else
				{
					WriteLog("chyba odeslani");
					WriteLog(e.ToString());
				}

				// A failure with attempts left, outside a forced send, is rescheduled. A final
				// failure with no callback is logged. With a callback, both success and final
				// failure are reported to it. A success with no callback ends here.
				if ((e != null) && ((hops < maxHops) && !immediately))
				{

					timeToSend = DateTime.Now.Add(TimeSpan.FromSeconds(hopsInterval));
					Add(this);
					WriteLog("zarazeno pro dalsi pokus");


				}
				else if (e != null && sentCallback == null)
				{
					ErrorStruct es = new ErrorStruct(ErrType.System, "chyba pri odesilani mailu v ramci mailove fronty",
													 this.mail.subject, e);
					es.EnsureLogOptions();
					es.logOptions.directEmailSending = true;
					ErrorUtils.EvidujChybu(es);
				}
				else if (sentCallback != null)
				{
					EmailEventArgs args = new EmailEventArgs(mail, itemData, (e == null), e, hops, immediately);
					// The callback receives null as its sender.
					sentCallback(null, args);
				}

			}


			public int CompareTo(MailData other)
			{
				return timeToSend.CompareTo(other.timeToSend);
			}

			protected void WriteLog(string s)
			{

			}


		}

		#endregion


	}
}
