/*
 * Holds a pop-up's text, line count and two parallel lists, button labels and click events, which
 * addButton keeps the same length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUp
{
    public string description = String.Empty;
    public List<string> buttonTexts = new List<string>();
    public List<Button.ButtonClickedEvent> onClick = new List<Button.ButtonClickedEvent>();
    public int lineCount = 1;

    public void addButton(string text, Button.ButtonClickedEvent _onClick = null)
    {
        buttonTexts.Add(text);

        // A button with no handler gets an empty event, so both lists stay index-aligned.
        if (_onClick == null)
        {
            _onClick = new Button.ButtonClickedEvent();
        }
        onClick.Add(_onClick);
    }
}
