/*
 * Reads an answer's JSON into Response<GetUser.Result> with the Json.NET settings and the binder
 * that GetUser supplies. TypeNameHandling.Auto makes Json.NET resolve each "$type" name through
 * that binder, which turns "userProfile", "group" and "rankUpEvent" into game classes.
 * MissingMemberHandling.Error makes any member without a matching property fail. The tests check
 * the resolved types and their values, that a resolved event fires, and that unknown names and
 * members are refused.
 */
using System;
using drataVio.core;
using drataVio.core.actions;
using drataVio.core.serverEvent;
using drataVio.models.profiles;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    // An answer's JSON read with an action's own binder, as the request path reads it.
    public class ResponseReadingTests
    {
        private static Response<GetUser.Result> Read(string json)
        {
            return JsonConvert.DeserializeObject<Response<GetUser.Result>>(json, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Error,
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = new GetUser(7).GetBinder()
            });
        }

        [Fact]
        public void TypeNamesBecomeProfilesAndEventsThatFire()
        {
            var response = Read(@"{
                ""result"": {""status"": ""ok"", ""serverIn"": 1, ""serverOut"": 2,
                    ""user"": {""$type"": ""userProfile"", ""userID"": 7, ""name"": ""Bob"", ""image"": ""1.2.3"", ""rank"": 3,
                        ""groupRank"": 1, ""friendStatus"": ""pending"", ""iteration"": 2,
                        ""group"": {""$type"": ""group"", ""groupID"": 4, ""name"": ""Gang"", ""tag"": ""GG"", ""image"": ""1.1.1"",
                            ""bossName"": ""Al"", ""numMembers"": 3}}},
                ""events"": [{""$type"": ""rankUpEvent"", ""newRank"": 4}]
            }");

            // The user member is checked by interface; IsAssignableFrom returns it cast, so its
            // members can be read.
            var user = Assert.IsAssignableFrom<IUserProfileable>(response.result.user);
            Assert.Equal("Bob", user.name);
            Assert.Equal("pending", user.friendStatus);
            Assert.Equal("GG", Assert.IsType<GroupProfile>(user.group).tag);

            int newRank = 0;
            RankUpEvent.OnRankUpEventEventDelegate onRankUp = e => newRank = e.newRank;
            RankUpEvent.On += onRankUp;
            try
            {
                // Single fails unless exactly one event was read. Fire raises RankUpEvent.On
                // before it returns, which is why newRank is already 4 when checked after finally.
                Assert.Single(response.events).Fire();
            }
            finally
            {
                RankUpEvent.On -= onRankUp;
            }
            Assert.Equal(4, newRank);
        }

        [Fact]
        public void UnknownTypeNamesAndMembersAreRefused()
        {
            // Any exception type is accepted for the unknown "$type" name. The unknown member, by
            // contrast, must fail with a JsonException, as MissingMemberHandling.Error requires.
            Assert.ThrowsAny<Exception>(() => Read(@"{""result"": {""status"": ""ok""}, ""events"": [{""$type"": ""noSuchEvent""}]}"));
            Assert.ThrowsAny<JsonException>(() => Read(@"{""result"": {""status"": ""ok"", ""noSuchMember"": 1}}"));
        }
    }
}
