/*
 * Fetches a single news item, holding title, message and timestamp, through a GET request with no
 * fields.
 */
using System;

namespace drataVio.core.actions
{
    public class GetNews : AbstractUpdate<GetNews.Result>
    {
        public GetNews()
            : base("getNews", HttpMethod.Get, null)
        {
        }

        #region News

        public sealed class News
        {
            public string title;
            public string message;
            public DateTime dt;
        }

        #endregion

        #region Result

        public sealed class Result : DefaultResult
        {
            public News news;
        }

        #endregion

    }
}
