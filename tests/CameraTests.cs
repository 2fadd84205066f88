/*
 * Drives the look command and checks the resulting rotations of the player's body and view in
 * Level1 and of the main camera in Tutorial.
 */
using UnityEngine;
using Xunit;

public class CameraTests : EngineTest
{
    [Fact]
    public void MouseLookTurnsBodyAndViewWithSavedSensitivityAndClampsPitch()
    {
        PlayerPrefs.SetFloat("MouseSensitivity", 200f);
        Load("Level1");
        Transform body = Engine.Find("Player").transform;
        Transform view = Engine.Find("PlayerCamera").transform;

        // With sensitivity 200, a look of (60, -30) yaws the body 10 degrees and pitches the view
        // to 5; a huge vertical move then clamps pitch at 270, that is minus 90.
        Host("look 60 -30");
        Assert.Equal(10f, body.eulerAngles.y, 2);
        Assert.Equal(5f, view.localEulerAngles.x, 2);

        Host("look 0 100000");
        Assert.Equal(270f, view.localEulerAngles.x, 2);

        // Frame dua kali lebih panjang: gerakan mouse yang sama tetap memutar sama jauh
        Time.timeScale = 2f;
        Host("look 60 0");
        Assert.Equal(20f, body.eulerAngles.y, 2);
    }

    [Fact]
    public void RotateCameraTurnsWithTheLegacyMouseAxes()
    {
        Load("Tutorial");
        Host("look 30 -15");
        Vector3 euler = Engine.Find("MainCamera").transform.eulerAngles;
        Assert.Equal(40f, euler.y, 2);
        Assert.Equal(20f, euler.x, 2);
        Assert.Equal(0f, euler.z, 2);
    }
}
