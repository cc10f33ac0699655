/*
 * Shows one modal popup at a time, fading a canvas group in and out and building one button per
 * caption from a template button. A request made while a popup cannot be shown is queued once
 * instead. Closing happens in two phases: the first closePopUp call starts a fade-out, and the
 * fade routine clears currentlyOpened and calls closePopUp again, so that second call reaches the
 * base handler. The standard content offsets are captured in Awake so that each popup resizes from
 * the same base.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class PopUpHandler : AbstractPopUpHandler
{

    // instance ------------------
    public static PopUpHandler Instance;

    // UI ------------------
    public GameObject panel;
    public GameObject buttonPanel;
    public RectTransform contentPanel;
    public Text descriptionLabel;
    public CanvasGroup canvasGroup;
    public Button dummyButton;   // ボタン生成に使用

    protected List<Button> buttons = new List<Button>();

    // 表示予定のPopUpリスト
    public Queue<PopUp> popUpQ = new Queue<PopUp>();

    // 座標
    private Vector2 standardOffsetMax;
    private Vector2 standardOffsetMin;

    //----------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        Instance = this;

        // Captured once so that each showPopUp resizes from these values rather than adding to the
        // previous popup's growth.
        standardOffsetMax = contentPanel.offsetMax;
        standardOffsetMin = contentPanel.offsetMin;
    }

    //----------------------------------------------------------
    public override void closePopUp()
    {
        if (currentlyOpened)
        {
            StartCoroutine("closeRoutine");
        }
        else
        {
            base.closePopUp();
        }
    }

    //----------------------------------------------------------
    protected override void reset()
    {
        descriptionLabel.text = string.Empty;

        // Destroy is deferred to the end of the frame, but RemoveAt shrinks the list at once, so
        // the loop ends.
        while (buttons.Count > 0)
        {
            Destroy(buttons[0].gameObject);
            buttons.RemoveAt(0);
        }

        panel.SetActive(false);
        currentlyOpened = false;
    }

    //----------------------------------------------------------
    public void showPopUp(PopUp popUp)
    {
        if (!ableToShowPopUp())
        {
            // The Contains check keeps a popup that is requested repeatedly from being queued
            // twice.
            if (!popUpQ.Contains(popUp))
            {
                popUpQ.Enqueue(popUp);
            }
            return;
        }

        if (UIHandler.Instance.inGame)
        {
            UIHandler.Instance.pauseGame();
        }

        currentlyOpened = true;
        UIHandler.Instance.pauseGame();

        panel.SetActive(true);
        StartCoroutine("openRoutine");

        descriptionLabel.text = popUp.description;

        // Each line beyond the first grows the panel 10 units up and 10 units down; lineCount 3
        // gives +20 on top and -20 below, 40 units taller in all.
        contentPanel.offsetMax
            = new Vector2(standardOffsetMax.x, standardOffsetMax.y + ((popUp.lineCount - 1) * 10.0f));
        contentPanel.offsetMin
            = new Vector2(standardOffsetMin.x, standardOffsetMin.y - ((popUp.lineCount - 1) * 10.0f));

        // ボタン生成
        for (int i = 0; i < Mathf.Min(popUp.buttonTexts.Count, popUp.onClick.Count); i++)
        {
            // Only as many buttons are made as the shorter of the caption and handler lists
            // allows, and extra entries are ignored. Each click also closes the popup.
            Button button
                = Instantiate(dummyButton.gameObject).GetComponent<Button>();
            button.transform.SetParent(buttonPanel.transform);
            button.transform.localScale = Vector3.one;
            button.GetComponentInChildren<Text>().text = popUp.buttonTexts[i];
            button.onClick = popUp.onClick[i];
            button.onClick.AddListener(() => { closePopUp(); });

            buttons.Add(button);
        }
    }

    //----------------------------------------------------------
    IEnumerator openRoutine()
    {
        StopCoroutine("closeRoutine");
        canvasGroup.alpha = 0.0f;
        canvasGroup.interactable = false;

        // Eight frames give alpha 0, 1/8 … 7/8, and the buttons stay non-interactable until the
        // final full alpha.
        int count = 8;
        for (int i = 0; i < count; i++)
        {
            canvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, i * 1.0f / count);
            yield return null;
        }

        canvasGroup.alpha = 1.0f;
        canvasGroup.interactable = true;
    }

    //----------------------------------------------------------
    IEnumerator closeRoutine()
    {
        StopCoroutine("openRoutine");
        canvasGroup.interactable = false;

        int count = 5;
        for (int i = 0; i < count; i++)
        {
            canvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, i * 1.0f / count);
            yield return null;
        }

        canvasGroup.alpha = 0.0f;
        // Cleared before the call so that closePopUp takes the base branch instead of restarting
        // this fade.
        currentlyOpened = false;
        closePopUp();
    }
}
