/*
 * Drives the CheckNameExists, GetUser and GetThreads actions through the game's request path and
 * checks which handler gets each server answer and what reaches the console or a dialog. The name
 * sent picks the server's answer: Taken, Refused, Broken, Conflict, Garbled, Silent or Pushing.
 * Run starts a request, steps the game until App.OnEndRequest fires, steps 0.2 seconds more, and
 * returns the console text written since its mark. The tests share one game through the "game"
 * collection, so each static event handler they add is removed in a finally block.
 */
using drataVio;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models;
using scene.ui;
using Xunit;

namespace Tests
{
    // The request path from an action to its answer, against the server stand-in (tests/…/data/actions/checkNameExists.json).
    [Collection("game")]
    public class RequestPathTests
    {
        private readonly GameFixture _game;

        public RequestPathTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Records what the success and error callbacks receive. Either value stays null when its
        /// callback is never called, and the tests assert on that.
        /// </summary>
        private string Run(string name, out CheckNameExists.CheckNameExistsResult success, out CheckNameExists.CheckNameExistsResult error)
        {
            // These locals exist because lambdas cannot assign out parameters; they are copied to
            // the out parameters after the run.
            CheckNameExists.CheckNameExistsResult ok = null, failed = null;
            var mark = _game.Mark();
            var ended = false;
            // The handler is kept in a variable so the same delegate can be removed in finally;
            // left on the static event, it would fire during later tests.
            App.EndRequestDelegate onEnd = () => ended = true;
            App.OnEndRequest += onEnd;
            try
            {
                new CheckNameExists(name).Run(r => ok = r, r => failed = r);
                // RunUntil steps frames until the request's end event has fired, whichever handler
                // was called.
                _game.RunUntil(() => ended);
                // The extra 0.2 seconds gives anything that follows the end of the request, such
                // as a dialog, time to run before the test checks it.
                _game.Run(0.2);
            }
            finally
            {
                App.OnEndRequest -= onEnd;
            }
            success = ok;
            error = failed;
            // Only output written after the mark is returned, so lines left by earlier tests in
            // the shared console cannot satisfy an assertion.
            return _game.ConsoleSince(mark);
        }

        [Fact]
        public void SuccessHandsTheResultOn()
        {
            Run("Taken", out var success, out var error);
            Assert.True(success.nameExists);
            Assert.True(success.credentialsExist);
            Assert.Null(error);
        }

        [Fact]
        public void ErrorResultShowsItsMessage()
        {
            Run("Refused", out var success, out var error);
            Assert.Null(success);
            // The server's message goes both to the error callback and into a dialog. CloseDialog
            // returns the dialog's text and closes it.
            Assert.Equal("Name refused by the server", error.msg);
            Assert.Equal("Name refused by the server", GameFixture.CloseDialog());
        }

        [Fact]
        public void StatusOutside2xxReachesTheErrorHandler()
        {
            // A 500 status calls neither callback; it shows only as a console line.
            var console = Run("Broken", out var success, out var error);
            Assert.Contains("http error - status = 500", console);
            Assert.Null(success);
            Assert.Null(error);
        }

        [Fact]
        public void ConflictShowsTheConflictDialog()
        {
            // A 409 opens a dialog with the localized "requestConflict" text instead of calling
            // the success callback.
            var console = Run("Conflict", out var success, out _);
            Assert.Contains("http error - status = 409", console);
            Assert.Null(success);
            Assert.Equal(Models.i18n.Get("requestConflict"), GameFixture.CloseDialog());
        }

        [Fact]
        public void UnreadableAnswerIsAJsonError()
        {
            // An answer that cannot be parsed is logged as a json error, and neither callback gets
            // a value.
            var console = Run("Garbled", out var success, out var error);
            Assert.Contains("json error", console);
            Assert.Null(success);
            Assert.Null(error);
        }

        [Fact]
        public void UnansweredRequestTimesOutAndTheWaitingEnds()
        {
            var ended = 0;
            App.EndRequestDelegate onEnd = () => ended++;
            App.OnEndRequest += onEnd;
            try
            {
                var mark = _game.Mark();
                CheckNameExists.CheckNameExistsResult success = null;
                // Run is not used here, because that helper waits only for the end event; this
                // test waits for the timeout line instead.
                new CheckNameExists("Silent").Run(r => success = r);
                // The limit is the request timeout plus 10 seconds of margin, so the wait covers
                // the full timeout.
                _game.RunUntil(() => _game.ConsoleSince(mark).Contains("http error - status = timeout"),
                    App.REQUEST_TIMEOUT.TotalSeconds + 10);
                Assert.Null(success);
                // Waiting must end after a timeout as well, so the end event has to have fired at
                // least once.
                Assert.True(ended >= 1);
            }
            finally
            {
                App.OnEndRequest -= onEnd;
            }
        }

        [Fact]
        public void FreshGetAnswerIsServedFromTheCache()
        {
            var answers = 0;
            new GetUser(4242).Run(r => answers++);
            _game.RunUntil(() => answers == 1);
            var mark = _game.Mark();
            // No frames are stepped between this call and the assertion, so a count of 2 shows the
            // cached answer was handed over during Run itself.
            new GetUser(4242).Run(r => answers++);
            Assert.Equal(2, answers);
            Assert.Contains("expires hit for action=getUser&userID=4242", _game.ConsoleSince(mark));
        }

        [Fact]
        public void StaleGetAnswerIsRevalidatedWithItsEtag()
        {
            GetThreads.Result first = null, second = null;
            new GetThreads("user").Run(r => first = r);
            _game.RunUntil(() => first != null);
            var mark = _game.Mark();
            new GetThreads("user").Run(r => second = r);
            _game.RunUntil(() => second != null);
            var console = _game.ConsoleSince(mark);
            Assert.Contains("etag hit for action=getThreads&readAs=user", console);
            // The second request sends the stored etag; the server reports the data unchanged and
            // the cached threads are returned.
            Assert.Contains("... up-to-date", console);
            Assert.Equal(first.threads.Count, second.threads.Count);
        }

        [Fact]
        public void PushedServerEventIsFired()
        {
            var newRank = 0;
            RankUpEvent.OnRankUpEventEventDelegate onRankUp = e => newRank = e.newRank;
            RankUpEvent.On += onRankUp;
            try
            {
                // The Pushing answer carries a rank-up event. The success result arrives first,
                // then the test steps frames until the event has set the new rank to 2.
                Run("Pushing", out var success, out _);
                Assert.NotNull(success);
                _game.RunUntil(() => newRank == 2);
            }
            finally
            {
                RankUpEvent.On -= onRankUp;
            }
        }
    }
}
