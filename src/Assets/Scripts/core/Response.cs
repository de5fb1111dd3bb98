/*
 * Envelope of a server reply: model snapshots, a list of server events, and a typed result whose
 * type must derive from Result.
 */
using System.Collections.Generic;
using drataVio.core.actions;
using drataVio.models;
using scene;

namespace drataVio.core {
	public class Response<T> where T : Result {
		public User user;
		public Town town;
		public Map map;
		public Group group;
		public Wares wares;
		public All all;
		public Localization i18n;
		public Constants con;
		public List<serverEvent.IServerEvent> events;
		public T result;
	}
}
