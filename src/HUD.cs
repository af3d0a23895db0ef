using System;
using UnityEngine;

/// <summary>
/// The game screen's command line: its input field's submit hands the typed text on.
/// </summary>
public class HUD : MonoBehaviour
{
    public static Action<string> OnSubmitCommand;

    public void SubmitCommand(string commandText)
    {
        if (OnSubmitCommand != null) OnSubmitCommand(commandText);
    }
}
