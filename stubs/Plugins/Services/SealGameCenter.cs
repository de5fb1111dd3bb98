// Plain stand-in for SealGameCenter (a Game Center identity plugin), a service that is not here: only the members the game calls.
// This device has no Game Center, so no signature is ever given (the callback is never called, as when the request fails) and
// an achievement report goes nowhere.
using UnityEngine;

public static class SealGameCenter
{
    public delegate void IdentityVerificationSignatureCallback(string publicKeyUrl, string signature, string salt,
        string timestamp);

    public static void GetIdentityVerificationSignature(IdentityVerificationSignatureCallback callback)
    {
        Debug.Log("SealGameCenter: no Game Center on this device, no identity signature");
    }

    public static void ReportAchievement(string achievementId, float percentCompleted, bool showsCompletionBanner)
    {
        Debug.Log("SealGameCenter: no Game Center on this device, achievement " + achievementId + " not reported");
    }
}
