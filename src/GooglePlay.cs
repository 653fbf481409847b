using UnityEngine;

/// <summary>
/// Holds the billing public key as a static string for the application.
/// </summary>
public class GooglePlay
{
    public GooglePlay()
    {
    }

    ///Please change the public key to your application's public key
    public static string PublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
}
