/*
 * Plays the game's rules out in a live scene, one xUnit test per rule. Each test starts a level
 * through helpers imported statically from Game and rearranges the minions in Crowd. It then
 * advances simulated time and asserts on the minions' queues, states, triggers and materials.
 * Crowd[0] is the leader. Reference.control adds and removes characters.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using telrano.ludum34;
using UnityEngine;
using Xunit;
using static Game;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// Trace: second holds actions 0 and 1, and third and last hold 0 to 4. After the leader
    /// leaves, second leads with an empty queue, and the other two hold exactly actions 0, 1 and 2,
    /// oldest first.
    /// </summary>
    [Fact]
    public void WhenTheLeaderLeavesEveryFollowerKeepsItsOldestActionsInOrder()
    {
        Start(tutorials: false);
        // Spawning brings the crowd to four, so Crowd[3] below exists.
        Reference.control.SpawnCharacter(null);
        Assert.Equal(4, Crowd.Count);
        // All five jumps share one spot and differ only in the last argument, giving five separate
        // objects whose order the sequence asserts can check.
        MinionAction[] actions = Enumerable.Range(0, 5).Select(i => (MinionAction)new JumpAction(Level.OnTrack(170f), 15f, i)).ToArray();
        Minion old = Leader, second = Crowd[1], third = Crowd[2], last = Crowd[3];
        // Queues are cleared first so they hold only the actions this test knows.
        second.myActions.Clear();
        second.EnqueueAction(actions[0]);
        second.EnqueueAction(actions[1]);
        foreach (Minion m in new[] { third, last })
        {
            m.myActions.Clear();
            foreach (MinionAction a in actions)
                m.EnqueueAction(a);
        }
        Reference.control.RemoveCharacter(old);
        Assert.Same(second, Leader);
        Assert.Empty(second.myActions);
        Assert.Equal(actions.Take(3), third.myActions);
        Assert.Equal(actions.Take(3), last.myActions);
    }

    [Fact]
    public void SecondMinionTrailsTheLeaderBySpawnDistance()
    {
        Engine.Open(Level.Name);
        // The intro crowd entry is removed before the first Step, so the scene is built without
        // it.
        Find<Intro>().crowd.RemoveAt(2);
        Engine.Step();
        Assert.Equal(3f, Crowd[1].AngleFromHead);
    }

    [Fact]
    public void MovesAreRefusedInTheAirAfterTheGraceTimeOncePerJumpAndDuringASlide()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(1f);
        Minion leader = Leader, follower = Crowd[1];
        // Dash is refused on the ground before any jump.
        Assert.False(leader.DoDash());
        Do("Action");
        // Past 0.15 of falling time while descending, a jump is refused, and a dash is accepted
        // once and then refused.
        Assert.True(RunUntil(() => leader.jumpStage == Minion.JumpStages.Descending && leader.fallingTime >= 0.15f, 2f));
        Assert.False(leader.DoJump());
        Assert.True(leader.DoDash());
        Assert.False(leader.DoDash());
        // After landing, the first direction change is accepted and a second call passing true is
        // refused. A jump right after it is refused.
        Assert.True(RunUntil(() => leader.controller.isGrounded, 2f));
        Assert.True(leader.DoChangeDirection());
        Assert.False(leader.DoChangeDirection(true));
        Assert.False(leader.DoJump());
        // The follower can still jump, so the refusals above apply to the leader alone.
        Assert.True(follower.DoJump());
    }

    [Fact]
    public void QueuedActionIsDoneOnlyWithinTheTriggerAngleOfItsSpot()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(1f);
        Minion follower = Crowd[2];
        // The spot lies 5 past the follower's current angle. The follower must not jump 0.2
        // seconds in, and must jump once it passes the spot by no more than 0.5.
        float spot = AngleOf(follower) + 5f;
        follower.EnqueueAction(new JumpAction(Level.OnTrack(spot), 15f, 0f));
        Engine.Run(0.2f);
        Assert.False(follower.jumping);
        Assert.True(RunUntil(() => follower.jumping, 1f));
        Assert.Empty(follower.myActions);
        Assert.InRange(AngleOf(follower) - spot, 0f, 0.5f);
    }

    [Fact]
    public void FollowerOutOfPlaceTooLongIsLost()
    {
        Start(tutorials: false);
        NoTraps();
        // Zeroing the catch-up speed keeps followers from regaining their places. Within 5
        // seconds, but only after more than 3, the crowd drops to the leader alone and two minions
        // end up Lost.
        Level.Set(Reference.control, "recoverPositionExtraSpeed", 0f);
        float start = Time.time;
        Assert.True(RunUntil(() => Crowd.Count < 3, 5f));
        Assert.True(Time.time - start > 3f);
        Assert.Single(Crowd);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Minion>().Count(m => m.PeasantState == Minion.PeasantStates.Lost));
    }

    [Fact]
    public void PeasantStatesSwitchTheirTriggersAndPost()
    {
        Start();
        Minion m = Crowd[2];
        // The two pickup triggers are private, so they are read by reflection.
        Collider lost = (Collider)typeof(Minion).GetField("lostPeasantPickupTrigger", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);
        Collider captured = (Collider)typeof(Minion).GetField("capturedPeasantPickupTrigger", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(m);
        // Captured clears this queued action, as the empty-queue assert below shows.
        m.EnqueueAction(new JumpAction(Vector3.zero, 0f, 0f));
        m.PeasantState = Minion.PeasantStates.Captured;
        Assert.True(captured.enabled && !lost.enabled);
        Assert.True(m.animator.GetBool("Trapped"));
        Assert.Empty(m.myActions);
        m.PeasantState = Minion.PeasantStates.Lost;
        Assert.True(lost.enabled && m.animator.GetBool("Lost") && !m.animator.GetBool("Trapped"));
        m.PeasantState = Minion.PeasantStates.Active;
        Assert.False(captured.enabled || lost.enabled);
        Assert.False(m.animator.GetBool("Lost"));
    }

    [Fact]
    public void PickupTriggerIgnoresAnyoneButTheLeader()
    {
        Start(tutorials: false);
        NoTraps();
        Engine.Run(2f);
        Minion captured = UnityEngine.Object.FindObjectsOfType<Minion>().Single(m => m.PeasantState == Minion.PeasantStates.Captured);
        // The captured peasant is placed just ahead of a follower. It must stay captured with the
        // crowd unchanged at 3, since only the leader can pick it up.
        captured.transform.position = Level.OnTrack(AngleOf(Crowd[2]) + 0.5f);
        Engine.Run(0.3f);
        Assert.Equal(Minion.PeasantStates.Captured, captured.PeasantState);
        Assert.Equal(3, Crowd.Count);
    }

    [Theory]
    [InlineData(DeathTrap.TrapBreakType.spikedDoor, "SpikeDoor")]
    [InlineData(DeathTrap.TrapBreakType.spikes, "Spikes")]
    [InlineData(DeathTrap.TrapBreakType.none, null)]
    public void DestroyableTrapBreaksAfterItsLives(DeathTrap.TrapBreakType breakType, string effect)
    {
        Start(tutorials: false);
        DeathTrap[] traps = UnityEngine.Object.FindObjectsOfType<DeathTrap>();
        // With the fire trap off, only the door can take minions.
        traps.Single(t => t.name == "FireTrap").gameObject.SetActive(false);
        DeathTrap door = traps.Single(t => t.name == "SpikedDoor");
        // With life 2, the first minion dies and leaves the door standing. The second breaks it,
        // plays breakTrap once more and shows the effect named for the break type, or none for
        // none.
        Level.Set(door, "life", 2);
        door.trapBreakType = breakType;
        MoveTo(door, 15f);
        int breaks = Playing("breakTrap");
        Assert.True(RunUntil(() => Crowd.Count == 2, 2f));
        Assert.True(door.gameObject.activeSelf);
        Assert.True(RunUntil(() => !door.gameObject.activeSelf, 2f));
        Assert.Single(Crowd);
        Assert.Equal(breaks + 1, Playing("breakTrap"));
        string[] broken = UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "SpikeDoor" || p.name == "Spikes").Select(p => p.name).ToArray();
        Assert.Equal(effect == null ? new string[0] : new[] { effect }, broken);
    }

    [Fact]
    public void CosmeticsSetTheGenderPairedHairAndHatMaterials()
    {
        Start();
        MinionCosmeticChooser looks = Crowd[1].GetComponent<MinionCosmeticChooser>();
        looks.ApplyCosmetic(new MinionCosmeticChooser.MinionCosmetic
        {
            characterTexture = MinionCosmeticChooser.MinionCosmetic.CharacterTexture.minion_02,
            hairMesh = MinionCosmeticChooser.MinionCosmetic.HairMesh.hair_04,
            hatMesh = MinionCosmeticChooser.MinionCosmetic.HatMesh.hatRobin,
        });
        // Texture minion_02 makes the minion female and picks baseMat_02 and hatMat_02. Choosing
        // hair_04 shows hair_01 and hair_03, and exactly one of the eight hats is active.
        Assert.False(Crowd[1].isMale);
        Assert.Same(looks.baseMat_02, looks.minionBase.sharedMaterial);
        Assert.Equal((true, false, true), (looks.hair_01.activeSelf, looks.hair_02.activeSelf, looks.hair_03.activeSelf));
        Assert.Same(looks.hatMat_02, looks.hatRobin.GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(1, new[] { looks.hat, looks.beret, looks.hood, looks.hatRobin, looks.helmetRound, looks.hatCone, looks.helmetCool, looks.hatBard }.Count(h => h.activeSelf));
        // Head mode puts a new material on the hat with outline width 0.05. Normal mode restores
        // the shared materials.
        looks.ConvertThisMinionInHead();
        Material hatCopy = looks.hatRobin.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.NotSame(looks.hatMat_02, hatCopy);
        Assert.Equal(0.05f, hatCopy.GetFloat("_OutlineWidth"));
        looks.ConvertThisMinionInNormal();
        Assert.Same(looks.baseMat_02, looks.minionBase.sharedMaterial);
        Assert.Same(looks.hatMat_02, looks.hatRobin.GetComponent<MeshRenderer>().sharedMaterial);
    }
}
