using UnityEngine;

/// <summary>
/// A tutorial loaded from Resources/Onboarding/Scripts; its name keys the "PlayerOnboarded" pref.
/// </summary>
public class OnboardingScript : ScriptableObject
{
    public string[] slides;
}
