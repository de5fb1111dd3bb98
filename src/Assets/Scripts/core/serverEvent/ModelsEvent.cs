/*
 * Server event that delivers any subset of the client models and applies them through
 * ChangeEventSource. Fire makes two passes over the eight fields. The first calls SetData for each
 * non-null model and keeps what SetData returns as that model's previous value. The second calls
 * MaybeFireChanged with each previous and new pair. Null fields are skipped in both passes, so an
 * event that carries only a user leaves the other models untouched.
 */
using UnityEngine;
using drataVio.models;

namespace drataVio.core.serverEvent
{
	public class ModelsEvent: IServerEvent
	{
		public drataVio.models.All all;
		public drataVio.models.Constants con;
		public drataVio.models.Localization i18n;
		public drataVio.models.User user;
		public drataVio.models.Town town;
		public drataVio.models.Map map;
		public drataVio.models.Group group;
		public drataVio.models.Wares wares;

		public void Fire ()
		{
			// SetData runs for every carried model before any MaybeFireChanged call, so no change
			// notification is issued until all carried models have been handed over.
			var allPrevious = null != all ? drataVio.models.ChangeEventSource<drataVio.models.All>.SetData(all) : null;
			var conPrevious = null != con ? drataVio.models.ChangeEventSource<drataVio.models.Constants>.SetData(con) : null;
			var i18nPrevious = null != i18n ? drataVio.models.ChangeEventSource<drataVio.models.Localization>.SetData(i18n) : null;
			var userPrevious = null != user ? drataVio.models.ChangeEventSource<drataVio.models.User>.SetData(user) : null;
			var townPrevious = null != town ? drataVio.models.ChangeEventSource<drataVio.models.Town>.SetData(town) : null;
			var mapPrevious = null != map ? drataVio.models.ChangeEventSource<drataVio.models.Map>.SetData(map) : null;
			var groupPrevious = null != group ? drataVio.models.ChangeEventSource<drataVio.models.Group>.SetData(group) : null;
			var waresPrevious = null != wares ? drataVio.models.ChangeEventSource<drataVio.models.Wares>.SetData(wares) : null;

			// This pass calls Localization before Constants, the reverse of their order in the
			// SetData pass above.
			if (null != all) drataVio.models.ChangeEventSource<drataVio.models.All>.MaybeFireChanged(allPrevious, all);
			if (null != i18n) drataVio.models.ChangeEventSource<drataVio.models.Localization>.MaybeFireChanged(i18nPrevious, i18n);
			if (null != con) drataVio.models.ChangeEventSource<drataVio.models.Constants>.MaybeFireChanged(conPrevious, con);
			if (null != user) drataVio.models.ChangeEventSource<drataVio.models.User>.MaybeFireChanged(userPrevious, user);
			if (null != town) drataVio.models.ChangeEventSource<drataVio.models.Town>.MaybeFireChanged(townPrevious, town);
			if (null != map) drataVio.models.ChangeEventSource<drataVio.models.Map>.MaybeFireChanged(mapPrevious, map);
			if (null != group) drataVio.models.ChangeEventSource<drataVio.models.Group>.MaybeFireChanged(groupPrevious, group);
			if (null != wares) drataVio.models.ChangeEventSource<drataVio.models.Wares>.MaybeFireChanged(waresPrevious, wares);
		}

	}
}
