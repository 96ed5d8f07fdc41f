/*
 * Supplies empty analytics defaults: both SendEvent overloads only log the event name in yellow
 * and ignore the payload and flag, and Init does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BranoRio
{
    public class BaseAnalyticsProvider : MonoBehaviour
	{
		public virtual void SendEvent(
			string name,
			string payloadKey,
			object payloadValue,
			bool sendToTenjin = false
		)
		{
			Debug.LogFormat("<color=yellow>SendEvent Stub</color>" + name);
		}

		public virtual void SendEvent(
			string name,
			Dictionary<string, object> payload = null,
			bool sendToTenjin = false
		)
        {
			Debug.LogFormat("<color=yellow>SendEvent Stub</color>" + name);
		}

        public virtual void Init()
        {
        }
    }

}
