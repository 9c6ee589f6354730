// Stand-in for the phone's Java intent (android.content.Intent), as the share sheet is asked for.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("android.content.Intent")]
    public class Intent
    {
        public string Action;
        public string Type;
        public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent setAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent setType(string type)
        {
            Type = type;
            return this;
        }

        public Intent putExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        /// <summary>
        /// Lists every extra as key=value, unlike Android, whose Intent text only notes that extras
        /// are present.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder("Intent " + Action + " type " + Type);
            foreach (KeyValuePair<string, object> pair in Extras)
                text.Append(" " + pair.Key + "=" + pair.Value);
            return text.ToString();
        }
    }
}
