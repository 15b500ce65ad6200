/*
 * Tests the game's behaviour on the example's level, and each test reloads the level through
 * Game.Start. Engine.Run and Engine.Step advance frames, Do sends play-through commands, and
 * RunUntil steps until a condition holds or its time runs out. Most tests turn tutorials off so
 * that no trigger stops the crowd, and many take out the death traps. Sound checks count what
 * MasterAudio reports as playing against a baseline taken before the action.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using telrano.ludum34;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>One test a job of the game, run on the example's level through the engine loop.</summary>
public class JobTests
{
    [Fact]
    public void LevelStartsWithTheFirstMinionLeadingOutlined()
    {
        Start();
        Assert.Equal(3, Crowd.Count);
        Assert.Same(Find<Intro>().crowd[0], Leader);
        // The leader is marked by an outline width of 0.05 on its body material; followers keep 0.
        Assert.Equal(0.05f, Outline(Leader));
        Assert.Equal(0f, Outline(Crowd[1]));
        Assert.Equal("3", UI.Instance.personsNumberText.text);
        Assert.Equal(UI.Screen.inGame, UI.Instance.currentScreen);
    }

    [Fact]
    public void CrowdRunsRoundTheRingKeepingItsSpacingWithTheCameraFollowing()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(2.5f);
        Assert.InRange(AngleOf(Leader), 35f, 40f);
        foreach (Minion m in Crowd)
            Assert.InRange(Vector3.Angle(Leader.transform.position, m.transform.position) - m.AngleFromHead, -0.5f, 0.5f);
        Assert.InRange(AngleOf(Reference.gameCameraController) - AngleOf(Leader), -1f, 1f);
        // The expected camera distance is the lerp from -15 to -30 at 2/9: -15 - 15 × 2/9 ≈
        // -18.333, checked to three decimals.
        Assert.Equal(Mathf.Lerp(-15f, -30f, 2f / 9f), Reference.gameCameraController.cameraContainer.localPosition.z, 3);
    }

    [Fact]
    public void JumpIsDoneByEveryFollowerAtTheLeadersSpot()
    {
        Start(tutorials: false);
        Engine.Run(1f);
        Do("Action");
        // The spot is read before the step that starts the jump, and every follower must jump
        // within half a degree of it.
        float spot = AngleOf(Leader);
        Engine.Step();
        Assert.True(Leader.jumping);
        // The followers are copied because stepping the engine can change the live crowd list
        // during the loop.
        foreach (Minion follower in Crowd.Skip(1).ToList())
        {
            Assert.True(RunUntil(() => follower.jumping, 2f));
            Assert.InRange(AngleOf(follower) - spot, -0.5f, 0.5f);
        }
        Engine.Run(1f);
        Assert.Equal(3, Crowd.Count);
    }

    [Fact]
    public void DashInTheAirIsDoneByEveryFollowerAtTheLeadersSpot()
    {
        Start(tutorials: false);
        Engine.Run(1f);
        // The second press comes 0.3 seconds later, in the air, and turns into a dash at speed 40.
        Do("Action", "wait 0.3", "Action");
        Engine.Step();
        float spot = AngleOf(Leader);
        Assert.True(Leader.dashing);
        Assert.Equal(40f, Leader.MinionSpeed);
        foreach (Minion follower in Crowd.Skip(1).ToList())
        {
            Assert.True(RunUntil(() => follower.dashing, 2f));
            Assert.InRange(AngleOf(follower) - spot, -0.5f, 0.5f);
        }
        Assert.True(RunUntil(() => Crowd.All(m => !m.dashing && m.MinionSpeed == 15f), 3f));
    }

    [Fact]
    public void ChangeDirectionSlidesEveryFollowerAtTheLeadersSpotAndTurnsTheCrowd()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(1f);
        Do("ChangeDirection");
        float spot = AngleOf(Leader);
        Engine.Step();
        Assert.True(Leader.changingDirection);
        foreach (Minion follower in Crowd.Skip(1).ToList())
        {
            Assert.True(RunUntil(() => follower.changingDirection, 2f));
            Assert.InRange(AngleOf(follower) - spot, -0.5f, 0.5f);
        }
        // A turned minion runs at -15, the running speed with its sign flipped.
        Assert.True(RunUntil(() => Crowd.All(m => m.MinionSpeed == -15f && !m.changingDirection), 2f));
        float angle = AngleOf(Leader);
        Engine.Run(1f);
        // After one more second, the leader's angle must have dropped by more than 10 degrees.
        Assert.True(AngleOf(Leader) < angle - 10f);
    }

    [Fact]
    public void TutorialStepStopsTheCrowdUntilItsButtonIsPressed()
    {
        Start();
        Engine.Run(1.5f);
        Vector3 stoppedAt = Leader.transform.position;
        Assert.True(UI.Instance.tutorialJumpPanel.activeSelf);
        // The wrong button is ignored: half a second later the leader has not moved and the jump
        // is still blocked.
        Do("ChangeDirection", "wait 0.5");
        Assert.Equal(stoppedAt, Leader.transform.position);
        Assert.True(Reference.playerInput.tutorialJumpBlocked);
        Do("Action");
        Engine.Step();
        Assert.False(Reference.playerInput.tutorialJumpBlocked);
        Assert.False(UI.Instance.tutorialJumpPanel.activeSelf);
        Assert.True(Leader.jumping);
        Engine.Run(0.5f);
        Assert.True(AngleOf(Leader) > Level.AngleOf(stoppedAt) + 5f);
    }

    /// <summary>
    /// Each row gives a death type, the particle effect that must be playing and the sound that
    /// must start once.
    /// </summary>
    [Theory]
    [InlineData(DeathTrap.DeathType.fire, "FireDeath", "lavaDeathSFX")]
    [InlineData(DeathTrap.DeathType.poison, "PoisonDeath", "poisonDeathSFX")]
    [InlineData(DeathTrap.DeathType.blood, "BloodDeath", "regularDeathSFX")]
    public void DeathTrapKillsWithItsEffectAndSound(DeathTrap.DeathType type, string effect, string sound)
    {
        Start(tutorials: false);
        // Only the trap named FireTrap is retyped; the first death within three seconds must show
        // that type's effect and sound.
        DeathTrap trap = UnityEngine.Object.FindObjectsOfType<DeathTrap>().Single(t => t.name == "FireTrap");
        trap.deathType = type;
        int played = Playing(sound);
        Assert.True(RunUntil(() => Crowd.Count == 2, 3f));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleSystem>(), p => p.name == effect && p.isPlaying);
        Assert.Equal(played + 1, Playing(sound));
        Assert.True(trap.gameObject.activeSelf);
    }

    [Fact]
    public void ChangeDirectionTrapTurnsTheWholeCrowd()
    {
        Start(tutorials: false);
        NoTraps();
        // The turning trap is put 10 degrees along the track, and the leader must reach it and
        // turn within two seconds.
        MoveTo(Find<ChangeDirectionTrap>(), 10f);
        Assert.True(RunUntil(() => Leader.MinionSpeed < 0f, 2f));
        Assert.True(RunUntil(() => Crowd.All(m => m.MinionSpeed == -15f), 3f));
        Assert.Equal(3, Crowd.Count);
    }

    [Fact]
    public void CapturedPeasantIsRescuedByTheLeaderAndJoinsWithATorch()
    {
        Start(tutorials: false);
        NoTraps();
        int untied = Playing("untieSFX");
        // With the traps out, the crowd reaches the captured peasant within five seconds, and the
        // rescued one joins at the end of the list.
        Assert.True(RunUntil(() => Crowd.Count == 4, 5f));
        Minion rescued = Crowd[3];
        Assert.Equal(Minion.PeasantStates.Active, rescued.PeasantState);
        Assert.True(rescued.hasTorch && rescued.GetComponent<MinionCosmeticChooser>().torch.activeSelf);
        Assert.Equal("4", UI.Instance.personsNumberText.text);
        Assert.Equal(untied + 1, Playing("untieSFX"));
        Assert.InRange(Leader.TorchLight.intensity, 2.25f, 4.5f);
    }

    [Fact]
    public void EighthRescueCarriesAScytheOrTrident()
    {
        Start(tutorials: false);
        NoTraps();
        // Setting the count to 7 makes the next rescue the eighth.
        Reference.control.minionsRescued = 7;
        Assert.True(RunUntil(() => Crowd.Count == 4, 5f));
        MinionCosmeticChooser looks = Crowd[3].GetComponent<MinionCosmeticChooser>();
        Assert.False(Crowd[3].hasTorch || looks.torch.activeSelf);
        Assert.True(looks.scythe.activeSelf ^ looks.trident.activeSelf);
    }

    [Fact]
    public void FollowerLeftFarBehindIsLostAndPickedUpAgain()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(0.5f);
        Minion follower = Crowd[2];
        int calls = Playing("peasantLostSFX");
        // Put 30 degrees behind the leader, the follower is lost on the next frame: it leaves the
        // crowd but its object stays active.
        follower.transform.position = Level.OnTrack(AngleOf(Leader) - 30f);
        Engine.Step();
        Assert.Equal(Minion.PeasantStates.Lost, follower.PeasantState);
        Assert.Equal(2, Crowd.Count);
        Assert.True(follower.gameObject.activeSelf);
        Assert.Equal(calls + 1, Playing("peasantLostSFX"));
        // Placed 4 degrees ahead of the leader, it must rejoin within a second, and the lost sound
        // must no longer count as playing.
        follower.transform.position = Level.OnTrack(AngleOf(Leader) + 4f);
        Assert.True(RunUntil(() => Crowd.Count == 3, 1f));
        Assert.Equal(Minion.PeasantStates.Active, follower.PeasantState);
        Assert.Equal(calls, Playing("peasantLostSFX"));
    }

    [Fact]
    public void WhenTheLeaderDiesTheNextOneLeads()
    {
        Start(tutorials: false);
        Engine.Run(0.3f);
        Minion old = Leader, next = Crowd[1];
        // The first death trap is put 2 degrees ahead of the leader, so the leader runs into it.
        MoveTo(UnityEngine.Object.FindObjectsOfType<DeathTrap>().First(), AngleOf(old) + 2f);
        Assert.True(RunUntil(() => Leader != old, 1f));
        // The next minion takes over the head reference and the outline, and the old leader's
        // object is turned off.
        Assert.Same(next, Leader);
        Assert.Same(next.transform, Reference.headPlayer);
        Assert.Equal(0.05f, Outline(next));
        Assert.Equal(0f, Outline(old));
        Assert.False(old.gameObject.activeSelf);
        Assert.Equal(2, Crowd.Count);
    }

    [Fact]
    public void GameOverWhenTheLastOneDiesAndAnyButtonReloadsTheLevel()
    {
        Start(tutorials: false);
        // With tutorials off and the traps left in, the whole crowd is expected to die within
        // three seconds.
        Assert.True(RunUntil(() => UI.Instance.currentScreen == UI.Screen.dead, 3f));
        Control dead = Reference.control;
        Assert.True(dead.GameOver);
        Engine.SetFocus(false);
        Assert.False(dead.Paused);
        // A button press followed by 1.1 seconds reloads the level, which shows as a new Control
        // instance with a fresh crowd of three.
        Do("Action", "wait 1.1");
        Assert.NotSame(dead, Reference.control);
        Assert.Equal(3, Crowd.Count);
        Assert.Equal(UI.Screen.inGame, UI.Instance.currentScreen);
    }

    [Fact]
    public void LosingFocusPausesUntilAnyButton()
    {
        Start(tutorials: false);
        Engine.Run(1f);
        Engine.SetFocus(false);
        Assert.True(Reference.control.Paused);
        Assert.Equal(UI.Screen.pause, UI.Instance.currentScreen);
        Vector3 at = Leader.transform.position;
        // A second spent paused leaves the leader where it was; the press that follows resumes
        // play with the time scale back at 1.
        Engine.Run(1f);
        Engine.SetFocus(true);
        Assert.Equal(at, Leader.transform.position);
        Do("ChangeDirection");
        Assert.False(Reference.control.Paused);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(UI.Screen.inGame, UI.Instance.currentScreen);
        Start(tutorials: false);
        Engine.SetFocus(false);
        Do("Action");
        Assert.False(Reference.control.Paused);
    }

    /// <summary>
    /// The rows bracket two thresholds: below 80 no layer is raised, from 80 the medium layer is
    /// raised, and from 140 the high layer is raised as well.
    /// </summary>
    [Theory]
    [InlineData(79.9f, 0f, 0f)]
    [InlineData(80f, 1f, 0f)]
    [InlineData(139.9f, 1f, 0f)]
    [InlineData(140f, 1f, 1f)]
    public void MusicLayersFollowTheLeadersHeight(float height, float medium, float high)
    {
        Start(tutorials: false);
        // Earlier volumes are cleared so that only those set on the new floor count; a group that
        // was never set reads as 0.
        MasterAudio.GroupVolumes.Clear();
        GameObject floor = new GameObject("Floor");
        // A box 1 high and centred at height - 0.5 has its top at exactly height; being 300 wide,
        // it lies under the leader.
        floor.transform.position = new Vector3(0, height - 0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(300, 1, 300);
        // The leader is raised so it starts just above the floor top, then lands on it and ends
        // with y equal to height.
        Leader.transform.position += new Vector3(0, height + 0.1f, 0);
        Engine.Run(0.2f);
        Assert.Equal(height, Leader.transform.position.y, 3);
        Assert.Equal(medium, MasterAudio.GroupVolumes.GetValueOrDefault("mediumIntensityName"));
        Assert.Equal(high, MasterAudio.GroupVolumes.GetValueOrDefault("highIntensityName"));
    }

    [Fact]
    public void EndingPlacesTheCrowdThenIgorsDialogueAndAPressRollsTheCredits()
    {
        Start(tutorials: false);
        NoTraps();
        Ending ending = Find<Ending>();
        MoveTo(ending, 10f);
        Assert.True(RunUntil(() => UI.Instance.currentScreen == UI.Screen.igorDialogue, 15f));
        foreach (Minion m in Crowd)
        {
            // Each minion must stand within 0.15 of some ending position and play the ManifaLoop
            // animation.
            Assert.Contains(ending.endingpositions, spot => Near(spot.position, m.transform.position, 0.15f));
            Assert.True(m.animator.GetBool("ManifaLoop"));
        }
        Assert.True(ending.igorAnimator.GetBool("Point"));
        Assert.Equal(90f, ending.carteloteTrans.rotation.eulerAngles.x, 1);
        int oh = Playing("ohSFX");
        // Two presses half a second apart must make every minion play Oh and start the oh sound
        // once, and the ending screen must follow.
        Do("Action", "wait 0.5", "Action");
        Assert.All(Crowd, m => Assert.True(m.animator.GetBool("Oh")));
        Assert.Equal(oh + 1, Playing("ohSFX"));
        Assert.True(RunUntil(() => UI.Instance.currentScreen == UI.Screen.ending, 3f));
        Assert.True(UI.Instance.blackPanel.activeSelf);
        Assert.False(UI.Instance.inGamePanel.activeSelf);
        Assert.True(Near(new Vector3(26, 215.13f, 18f), ending.cameraTrans.position));
    }

    [Fact]
    public void OutroHidesTheHudFadesTheMusicAndPlacesTheCrowd()
    {
        Start(tutorials: false);
        NoTraps();
        // An Outro is built on a 3 by 4 by 3 trigger at 8 degrees, with final spots at -40, -42
        // and -44 degrees turned 0, 90 and 180.
        Outro outro = Level.Trigger("Outro", 8f, new Vector3(3, 4, 3)).AddComponent<Outro>();
        Transform[] spots = Enumerable.Range(0, 3).Select(i => new GameObject("Final").transform).ToArray();
        for (int i = 0; i < 3; i++)
        {
            spots[i].position = Level.OnTrack(-40f - 2f * i);
            spots[i].rotation = Quaternion.Euler(0, 90f * i, 0);
        }
        Level.Set(outro, "finalPositions", spots);
        MasterAudio.PlaySoundAndForget("lowIntensityName");
        Assert.True(RunUntil(() => !UI.Instance.inGamePanel.activeSelf, 1f));
        // Once the HUD is hidden, the low-intensity music started above must no longer be playing.
        Assert.Equal(0, Playing("lowIntensityName"));
        Engine.Run(2.1f);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Near(spots[i].position, Crowd[i].transform.position));
            Assert.Equal(90f * i, Crowd[i].transform.rotation.eulerAngles.y, 1);
        }
    }

    [Fact]
    public void SoundsPlayByNameAndRepeatsInsideTheWindowAreDropped()
    {
        Start();
        AudioNames audio = Reference.audioNames;
        int played = Playing("test");
        audio.PlaySound2D("test");
        Engine.Run(0.1f);
        // A repeat 0.1 seconds after the first is dropped; 0.26 seconds after the first, the same
        // sound plays again.
        audio.PlaySound2D("test");
        Assert.Equal(played + 1, Playing("test"));
        Engine.Run(0.16f);
        audio.PlaySound2D("test");
        Assert.Equal(played + 2, Playing("test"));
        Assert.NotNull(audio.PlaySound3DFollowTransform("test3D", Leader.transform));
        // A second follow-sound with the same name on the same transform gives null.
        Assert.Null(audio.PlaySound3DFollowTransform("test3D", Leader.transform));
    }

    [Fact]
    public void PooledEffectsAreRecycledAfterTheirDelayAndReused()
    {
        Start();
        List<ParticleSystem> smoke = UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "SpawnSmoke").ToList();
        // Three SpawnSmoke effects exist at the start, and all are turned off again after 0.7
        // seconds.
        Assert.Equal(3, smoke.Count);
        Engine.Run(0.7f);
        Assert.All(smoke, p => Assert.False(p.gameObject.activeSelf));
        Reference.control.SpawnCharacter(null);
        Assert.Equal(4, Crowd.Count);
        Assert.Contains(smoke, p => p.gameObject.activeSelf);
    }

    [Fact]
    public void TorchesAreKeptPointingUp()
    {
        Start(tutorials: false);
        Engine.Run(1.1f);
        MinionCosmeticChooser[] all = UnityEngine.Object.FindObjectsOfType<MinionCosmeticChooser>();
        // Four looks are found after 1.1 seconds, and each torch's forward axis must point
        // straight up.
        Assert.Equal(4, all.Length);
        Assert.All(all, looks => Assert.True(Near(Vector3.up, looks.torch.transform.rotation * new Vector3(0, 0, 1))));
    }

    [Fact]
    public void EachMinionGetsALookAndTheLeaderAnOutlineOnACopy()
    {
        Start();
        foreach (Minion m in Crowd)
        {
            MinionCosmeticChooser looks = m.GetComponent<MinionCosmeticChooser>();
            Material[] bodies = { looks.baseMat_01, looks.baseMat_02, looks.baseMat_03, looks.baseMat_04, looks.baseMat_05 };
            // Only the leader's body material is outside the five base materials, since it is a
            // copy; exactly one nose is shown.
            Assert.Equal(m == Leader, !bodies.Contains(looks.minionBase.sharedMaterial));
            Assert.Equal(1, new[] { looks.nose_01, looks.nose_02, looks.nose_03, looks.nose_04, looks.nose_05 }.Count(n => n.activeSelf));
        }
        MinionCosmeticChooser leaderLooks = Leader.GetComponent<MinionCosmeticChooser>();
        // Setting the outline on the leader's copy leaves the shared base materials at width 0.
        Assert.All(new[] { leaderLooks.baseMat_01, leaderLooks.baseMat_02, leaderLooks.baseMat_03 }, mat => Assert.Equal(0f, mat.GetFloat("_OutlineWidth")));
    }

    [Fact]
    public void FollowThisCopiesThePositionOfItsTarget()
    {
        Start();
        FollowThis follow = new GameObject("Follower").AddComponent<FollowThis>();
        Engine.Step();
        Assert.Equal(Vector3.zero, follow.transform.position);
        follow.followTrans = Leader.transform;
        Engine.Run(0.5f);
        Assert.Equal(Leader.transform.position, follow.transform.position);
    }

    [Fact]
    public void RotateThisSpinsAtItsSpeedsPerSecond()
    {
        Start();
        RotateThis spin = new GameObject("Spinner").AddComponent<RotateThis>();
        Engine.Run(1f);
        // With its default speeds, one second turns the spinner's forward axis to point straight
        // down.
        Assert.True(Near(new Vector3(0, -1, 0), spin.transform.rotation * new Vector3(0, 0, 1)));
    }
}
