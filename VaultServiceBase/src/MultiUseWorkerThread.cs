using System;
using System.Collections;
using System.Threading;
using System.Security.Principal;

namespace VaultServiceBase
{
	public class MultiUseWorkerThread
	{
		public MultiUseWorkerThread()
		{
			// All commands run one at a time on a single STA thread, for work that needs that
			// apartment.
			_wt = new WorkerThread(new WorkerFunction(ThreadCallBack), null, ApartmentState.STA);
		}

		private object ThreadCallBack(object state)
		{
			try
			{
				while(!_bExitThread)
				{
					if (_q.Count > 0)
					{
						ThreadCommand tc = null;
	
						try
						{
							while(!_bExitThread && _q.Count > 0)
							{
								lock(_q)
								{
									tc = (ThreadCommand) _q.Dequeue();
								}
								if (tc != null)
								{
									tc.Run();
								}

								Thread.Sleep(0);
							}
						}
						catch(Exception )
						{
							// Sometimes we can get an ArgumentOutOfRangeException when attempting to dequeue.
							// This is a bug: 8050.  We don't want to destroy the thread, but ignore the exception.
						}
					}
			
					// Polls the queue about six times per second when it is empty.
					Thread.Sleep(167);
				}
			}
			catch
			{
				// After an escaped exception the thread stops, and commands still queued are never
				// run.
				_bExitThread = true;
			}

			return null;
		}

		public void EnqueCommand(ThreadCommand tc)
		{
			lock(_q)
			{
				_q.Enqueue(tc);
			}
		}

		public void SetExitFlag()
		{
			_bExitThread = true;
		}


		private WorkerThread _wt;
		private bool _bExitThread = false;
		private Queue _q = new Queue();
	}
}
