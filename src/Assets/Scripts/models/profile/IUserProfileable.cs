/*
 * Extends a user profile with settable latest achievements, friend status, iteration, town
 * decorations by id, built buildings and bike.
 */
using System.Collections.Generic;

namespace drataVio.models.profiles
{
    public interface IUserProfileable : IUserProfile
    {
        List<types.Achievement> latestAchievements { get; set; }
        string friendStatus { get; set; }
        int iteration { get; set; }
        List<int> townDecorations { get; set; }
        List<string> builtBuildings { get; set; }
        string bike { get; set; }
    }
}
