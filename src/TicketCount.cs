/*
 * Shows a ticket number and a footer label in two child Text components, found in Awake and
 * written by the Scoreboard.
 */
using UnityEngine;
using EvbeDex;
using UnityEngine.UI;

/// <summary>
/// The earlier order lets Awake find the Text children before default-order scripts such as
/// Scoreboard call SetFooter in their own Awake.
/// </summary>
[DefaultExecutionOrder(-1)]
[RequireComponent(typeof(Text))]
public class TicketCount : MonoBehaviour
{
    private Text textComponent;
    private Text footerText;

    private void Awake()
    {
        textComponent = Find.ComponentOnChild<Text>(this, "Text");
        footerText = Find.ComponentOnChild<Text>(this, "Footer");
    }

    public void SetCount(int numberOfTickets)
    {
        textComponent.text = numberOfTickets.ToString();
    }

    public void SetFooter(string text)
    {
        footerText.text = text;
    }
}
