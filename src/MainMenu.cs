using System;
using UnityEngine;

/// <summary>
/// The main menu: its Play button starts the game.
/// </summary>
public class MainMenu : MonoBehaviour
{
    public static Action OnPlay;

    public void Play()
    {
        if (OnPlay != null) OnPlay();
    }
}
