// Replacement for BestHTTP's forms (BestHTTP.Forms.HTTPFormBase, HTTPUrlEncodedForm), over System.Net.Http: only the members
// the game calls. An url-encoded form is sent as application/x-www-form-urlencoded.
using System.Collections.Generic;
using System.Net.Http;

namespace BestHTTP.Forms
{
    public abstract class HTTPFormBase
    {
        protected readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        internal abstract HttpContent CreateContent();
    }

    public sealed class HTTPUrlEncodedForm : HTTPFormBase
    {
        internal override HttpContent CreateContent()
        {
            return new FormUrlEncodedContent(Fields);
        }
    }
}
