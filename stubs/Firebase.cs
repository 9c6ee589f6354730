// Stand-in for the Firebase SDK (Firebase app and Firebase Cloud Messaging): dependencies available, a fresh token per subscriber, messages the host delivers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public static class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string MessageId { get; set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
        public TokenReceivedEventArgs(string token) { Token = token; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; private set; }
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
    }

    public static class FirebaseMessaging
    {
        static readonly List<EventHandler<MessageReceivedEventArgs>> messageHandlers = new List<EventHandler<MessageReceivedEventArgs>>();

        /// <summary>A new subscriber is handed a fresh registration token at the start of the next frame.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                string token = Guid.NewGuid().ToString("N");
                UnityEngine.EngineHost.Later(() => value(null, new TokenReceivedEventArgs(token)));
            }
            remove { }
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add { messageHandlers.Add(value); }
            remove { messageHandlers.Remove(value); }
        }

        /// <summary>Host side: a push message with this id arrives and goes to every live subscriber.</summary>
        public static void Deliver(string messageId)
        {
            UnityEngine.Debug.Log("Firebase message " + messageId);
            // Handlers of objects destroyed since they subscribed (a scene load, a reset) are dropped.
            messageHandlers.RemoveAll(h => h.Target is UnityEngine.Object && (UnityEngine.Object)h.Target == null);
            MessageReceivedEventArgs args = new MessageReceivedEventArgs(new FirebaseMessage { MessageId = messageId });
            foreach (EventHandler<MessageReceivedEventArgs> handler in messageHandlers.ToArray())
                handler(null, args);
        }
    }
}
