/*
 * Plays the example's scenes through the same typed lines a player would enter, then checks what
 * is on screen, what was logged and what went to standard error. Each test builds its own Host,
 * and the Host constructor clears the engine's scene, coroutines and keys, so earlier tests leave
 * nothing behind. Arrows reads the expected sequence from qteText, and PressAll replays it through
 * Play.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine's scene and the console are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scenes as a player does, reading the arrows from qteText.
/// </summary>
public class QTETests
{
    /// <summary>
    /// Gets everything written to standard output, including Debug.Log lines, so tests can look for
    /// messages such as "QTE Triggered!".
    /// </summary>
    private StringWriter output = new StringWriter();
    private StringWriter errors = new StringWriter();

    public QTETests()
    {
        // xUnit makes a new instance for each test, so each test starts with empty writers.
        Console.SetOut(output);
        Console.SetError(errors);
    }

    // The arrows as key names, in the order shown.
    private static string[] Arrows(Host host)
    {
        // The regex skips every character except the four arrows, so colour tags add no entries;
        // the default branch maps → to Right.
        return Regex.Matches(host.qteManager.qteText.text, "[↑↓←→]")
            .Select(m => m.Value switch { "↑" => "Up", "↓" => "Down", "←" => "Left", _ => "Right" }).ToArray();
    }

    private static void PressAll(Host host)
    {
        // Arrows is read once before the loop, so changes to qteText from each press do not change
        // the sequence being replayed.
        foreach (string arrow in Arrows(host))
        {
            host.Play(arrow);
        }
    }

    [Fact]
    public void ObjectiveHoldDelayThenQTEWins()
    {
        Host host = new Host("objective");
        // This is 60 frames of 1/60 s with E held and no release frame, and the test expects the
        // filler near 2/3.
        host.Run(1f, KeyCode.E);
        Assert.Equal(2f / 3f, host.game.holdFillerImage.fillAmount, 0.02f);
        host.Run(0.6f, KeyCode.E);
        Assert.False(host.game.Ebutton.gameObject.activeSelf);
        host.Play("wait 0.5");
        Assert.InRange(host.game.delayFillerImage.fillAmount, 0.3f, 0.7f);
        Assert.False(host.qteManager.qteText.gameObject.activeSelf);
        host.Play("wait 1");
        Assert.Equal(8, Arrows(host).Length);
        Assert.True(host.game.countdownText.gameObject.activeSelf);
        PressAll(host);
        Assert.Contains("Success!", host.qteManager.qteText.text);
        Assert.True(host.game.win.gameObject.activeSelf);
        Assert.True(host.game.naga.gameObject.activeSelf);
        Assert.False(host.game.countdownText.gameObject.activeSelf);
    }

    [Fact]
    public void ObjectiveEarlyReleaseResetsAndCountdownEndFails()
    {
        Host host = new Host("objective");
        // "E 1" holds E for 60 frames and then adds one frame with no key, so the release is seen
        // and the filler must be back at 0.
        host.Play("E 1");
        Assert.Equal(0f, host.game.holdFillerImage.fillAmount);
        host.Play("wait 4");
        Assert.True(host.game.Ebutton.gameObject.activeSelf);
        Assert.False(host.qteManager.qteText.gameObject.activeSelf);

        host.Play("E 1.6");
        host.Play("wait 1.5");
        // These waits total 11 s after the release. The next step adds 0.7 s, and the delay filler
        // must be shown before it and hidden after it, with the countdown reading FAILED.
        host.Play("wait 9.5");
        Assert.True(host.game.delayFillerImage.gameObject.activeSelf);
        host.Play("wait 0.7");
        Assert.False(host.game.delayFillerImage.gameObject.activeSelf);
        Assert.Equal("FAILED", host.game.countdownText.text);
    }

    [Fact]
    public void KeyHoldStartsTheQTEOnce()
    {
        Host host = new Host("keyhold");
        host.Run(0.5f, KeyCode.E);
        Assert.Equal(0.5f, host.keyHold.progressBar.fillAmount, 0.02f);
        // Holding E well past the point that starts the QTE must still log "QTE Triggered!" only
        // once.
        host.Play("E 2");
        Assert.False(host.keyHold.buttonObject.activeSelf);
        Assert.Equal(0f, host.keyHold.progressBar.fillAmount);
        Assert.Equal(8, Arrows(host).Length);
        Assert.Single(Regex.Matches(output.ToString(), "QTE Triggered!"));
    }

    [Fact]
    public void RightArrowsTurnGreenAndTheTextHides()
    {
        Host host = new Host("keyhold");
        // A bare key is held for one frame and released on the next, because seconds defaults to
        // one frame.
        host.Play("T");
        string[] arrows = Arrows(host);
        for (int i = 0; i < 3; i++)
        {
            host.Play(arrows[i]);
        }
        Assert.Equal(3, Regex.Matches(host.qteManager.qteText.text, "color=green").Count);
        Assert.Equal(5, Regex.Matches(host.qteManager.qteText.text, "color=white").Count);
        // Picks the first arrow that differs from the fourth expected one, so this press is always
        // wrong.
        host.Play(new[] { "Up", "Down", "Left", "Right" }.First(a => a != arrows[3]));
        Assert.Contains("Failed!", host.qteManager.qteText.text);
        // A new QTE within two seconds is not hidden by the old one.
        host.Play("wait 1");
        host.Play("T");
        host.Play("wait 1.5");
        Assert.True(host.qteManager.qteText.gameObject.activeSelf);
        PressAll(host);
        Assert.Contains("Success!", host.qteManager.qteText.text);
        // Waits of 1.9 s and 0.2 s after the success bracket the point where the text hides.
        host.Play("wait 1.9");
        Assert.True(host.qteManager.qteText.gameObject.activeSelf);
        host.Play("wait 0.2");
        Assert.False(host.qteManager.qteText.gameObject.activeSelf);
    }

    [Fact]
    public void NoKeyFor10SecondsFails()
    {
        Host host = new Host("keyhold");
        host.Play("T");
        // Waits of 9.8 s and 0.3 s after the T press bracket the 10-second limit.
        host.Play("wait 9.8");
        Assert.DoesNotContain("Failed!", host.qteManager.qteText.text);
        host.Play("wait 0.3");
        Assert.Contains("Failed!", host.qteManager.qteText.text);
    }

    [Fact]
    public void TriggerLogsCompletionOnlyWhileActive()
    {
        Host host = new Host("keyhold");
        host.Play("T");
        PressAll(host);
        Assert.Contains("QTE Completed Successfully!", output.ToString());

        host = new Host("keyhold");
        // Clears the first host's completion log so that only the second host's output is checked.
        output.GetStringBuilder().Clear();
        // Engine.Frame calls Update only on active objects, so the trigger's Update does not run.
        host.trigger.gameObject.SetActive(false);
        host.Play("E 1.1");
        PressAll(host);
        Assert.Contains("Success!", host.qteManager.qteText.text);
        Assert.DoesNotContain("QTE Completed Successfully!", output.ToString());
    }

    [Fact]
    public void TriggerWithoutManagerLogsTheError()
    {
        Host host = new Host("keyhold");
        host.trigger.qteManager = null;
        host.Play("T");
        Assert.Contains("QTEManager is not assigned!", errors.ToString());
        Assert.False(host.qteManager.qteText.gameObject.activeSelf);
    }
}
