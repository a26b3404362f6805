/*
 * Holds analytics messages until OnAnalyticsInitialized is called, then runs them in the order
 * they were added. Each add attempts a flush, so after that call new messages run at once. Before
 * it, messages pile up, and the queue is emptied without running them once it holds more than 100.
 */
using UnityEngine;
using Newtonsoft.Json;
using Firebase;
using System.Collections.Generic;

namespace Salad
{
    public class SaladAnalyticsMessageEnqueuer
    {
        private bool _wasAnalyticsInitialized = false;
        private object _lock = new object();
	
		/// <summary>
		/// Static, so one queue is shared by every instance of this class.
		/// </summary>
		private static List<AnalyticsMessageBase> _enquedMessages = new List<AnalyticsMessageBase>();
		
		
		public abstract class AnalyticsMessageBase
		{
			public abstract void Execute();
		}
		
		public SaladAnalyticsMessageEnqueuer()
		{
			
		}
		
		/// <summary>
		/// Sends the messages queued until now; later ones go out as they are added.
		/// </summary>
		public void OnAnalyticsInitialized()
		{
			_wasAnalyticsInitialized = true;
			TryExecutingEnqueuedMessages();
		}
		
		public void AddNewAnalyticsMessageAndTryExecuting(AnalyticsMessageBase newMessage)
		{
			if(newMessage != null)
			{
				lock(_lock)
				{
					_enquedMessages.Add(newMessage);
				}
				
				TryExecutingEnqueuedMessages();
			}
		}
		
		private void TryExecutingEnqueuedMessages()
		{
			if(_wasAnalyticsInitialized == true)
			{
				lock(_lock)
				{
					foreach (AnalyticsMessageBase builder in _enquedMessages)
					{
						// Runs under the lock in insertion order; the queue is cleared only after
						// the loop finishes.
						builder.Execute();
					}
					
					_enquedMessages.Clear();
				}
			}
			
			ForceClearMessageQueueIfToManyEnququedMessages();
		}
		
		private void ForceClearMessageQueueIfToManyEnququedMessages()
		{
			lock(_lock)
			{
				const int maxAnalyticsEnquedMessages = 100;
				// At 101 queued messages, all are dropped; exactly 100 are kept.
				if(_enquedMessages.Count > maxAnalyticsEnquedMessages)
				{
					_enquedMessages.Clear();	
				}
			}
		}
    }
}
