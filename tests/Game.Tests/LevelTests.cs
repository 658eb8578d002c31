// What a player does in a level, as played in the example (the second level, which has no
// tutorial pieces in the way), then the rules and error paths they rest on. The player starts
// at the origin looking along +z; LevelScene.cs tells where everything else stands.
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// Each test loads a level through Start, which boots the example, sets the mode and loads the
/// scene without the menu. The test then plays the level with held keys, mouse axes and relative
/// Look turns. It checks positions read through At, components read through Part, and the log text
/// that Run and Hold return. ThrowStick and Deliver chain those inputs into the throw and the
/// suitcase delivery that several tests reuse. Tests that sign in replace the static service
/// instances and put fresh ones back in a finally block, so the sign-in reaches no other test.
/// </summary>
public class LevelTests
{
    /// <summary>Boots the example, then loads the level in the given mode, as the menu would.</summary>
    static void Start(GameMode mode = GameMode.CurrencyMode, string scene = "Level2")
    {
        Play.Boot();
        GameModeSettings.SelectedGameMode = mode;
        // The mode is set before the scene loads so the level starts in it; three frames let the
        // load finish.
        SceneManager.LoadScene(scene);
        Play.Run("frames 3");
    }

    /// <summary>One frame of the scroll wheel, then some frames more.</summary>
    static string Scroll(float amount, int after)
    {
        Input.SetAxis("Mouse ScrollWheel", amount);
        // Only one frame carries the scroll; clearing it stops the hold distance from changing
        // during the following frames.
        var output = Play.Run("frames 1");
        Input.SetAxis("Mouse ScrollWheel", 0f);
        return output + Play.Run($"frames {after}");
    }

    static Vector3 At(string name) => Play.Find(name).transform.position;
    static ObjectGrabber Grabber => Part<ObjectGrabber>("Player");
    static FirstPersonController Walker => Part<FirstPersonController>("Player");

    /// <summary>Spawns a stick and throws it end-first into the wall ahead by scrolling its hold point away.</summary>
    static (StickMechanics stick, string output) ThrowStick()
    {
        Hold("F");
        // The stick is read while still held, because once it embeds the grabber lets go and it
        // can't be read from the grabber after the throw.
        var stick = Grabber.grabbedObject.GetComponent<StickMechanics>();
        // A scroll of 1 for one frame pushes the hold point away fast enough to throw the stick.
        return (stick, Scroll(1f, 20));
    }

    /// <summary>Picks up the suitcase to the right, carries it onto the goal and drops it there.</summary>
    static (string walk, string drop) Deliver()
    {
        // Look turns relative to the current view: down 21 to the suitcase, then up 21 to level
        // again, still turned 45 to the right.
        Look(45f, -21f);
        Hold("Mouse0", 2, 2);
        Look(0f, 21f);
        // The walk and the drop are returned separately, so a test can show that victory comes
        // only with the drop.
        return (Hold("W", 42, 30), Hold("Mouse0", 2, 60));
    }

    [Fact]
    public void WalkSprintLookJumpFlyAndCrouch()
    {
        Start();
        var walk = Hold("W", 30, 10);
        // Thirty frames of walking end about 2.5 m ahead.
        Assert.InRange(At("Player").z, 2.3f, 2.7f);
        Assert.Contains("Footstep_Default", walk);
        Assert.Contains("Footstep_Wall", walk); // the rock floor before the wall

        // Sprinting backwards for 60 frames uses part of the sprint bar, which shows while it
        // refills.
        Play.Run("press LeftShift", "press S", "frames 60", "release S", "release LeftShift");
        Assert.InRange(At("Player").z, -5f, -4f);
        // The fill's x scale is the sprint that remains: 0.7 to 0.9 after 60 frames.
        Assert.InRange(Play.Find("SprintBarFill").transform.localScale.x, 0.7f, 0.9f);
        Assert.Equal(1f, Part<CanvasGroup>("SprintBar").alpha);
        Play.Run("frames 90");
        // Ninety frames later the bar is full again and the field of view has returned.
        Assert.Equal(1f, Play.Find("SprintBarFill").transform.localScale.x);
        Assert.Equal(60f, Part<Camera>("Main Camera").fieldOfView, 1); // back from the sprint's 80

        Look(45f, 0f);
        Assert.Equal(1f, Part<Camera>("Main Camera").transform.forward.x, 2);
        Assert.Contains("[audio] Jump", Hold("Space", 5, 10));
        // The jump lifts the player above 1.4.
        Assert.True(At("Player").y > 1.4f);
        Assert.Contains("[audio] Landing", Play.Run("frames 60"));

        var before = At("Player");
        // L toggles flying; while flying, 30 frames of Space raise the player more than 1 m.
        Hold("L", 2, 1);
        Hold("Space", 30, 1);
        Assert.True(At("Player").y > before.y + 1f);
        Hold("L", 2, 1);
        // Toggling flying off again puts the player back within 1 cm of where flying began.
        Assert.True(Vector3.Distance(before, At("Player")) < 0.01f);

        Play.Run("press LeftControl", "frames 10");
        // Crouching halves the capsule from 2 to 1 and the walk speed from 5 to 2.5; releasing
        // restores both.
        Assert.Equal(1f, Part<CapsuleCollider>("Player").height);
        Assert.Equal(2.5f, Walker.walkSpeed);
        Play.Run("release LeftControl", "frames 2");
        Assert.Equal(2f, Part<CapsuleCollider>("Player").height);
        Assert.Equal(5f, Walker.walkSpeed);

        // Released under a low ceiling: still crouched; the next press keeps the crouch, its release stands.
        var ceiling = new GameObject("Ceiling");
        // The ceiling's underside is 1.5 above the player's position, too low to stand at the full
        // height of 2, so the release must leave the crouch on.
        ceiling.transform.position = At("Player") + new Vector3(0f, 1.6f, 0f);
        ceiling.AddComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
        Play.Run("press LeftControl", "frames 10", "release LeftControl", "frames 2");
        Assert.Equal(1f, Part<CapsuleCollider>("Player").height);
        // With the ceiling gone, one frame passes first; then a new press keeps the crouch and its
        // release stands the player up.
        Object.Destroy(ceiling);
        Play.Run("frames 1", "press LeftControl", "frames 2");
        Assert.Equal(1f, Part<CapsuleCollider>("Player").height);
        Play.Run("release LeftControl", "frames 2");
        Assert.Equal(2f, Part<CapsuleCollider>("Player").height);
    }

    [Fact]
    public void JumpingAtTheWallStopsSteeringUntilLanded()
    {
        Start();
        // Fifty frames of walking reach the wall; jumping there leaves the player airborne with
        // movementReduction at 0.
        Hold("W", 50, 5);
        Hold("Space", 5, 10);
        Assert.False(Walker.isGrounded);
        Assert.Equal(0f, Walker.movementReduction);
        Play.Run("frames 90");
        Assert.True(Walker.isGrounded);
        // Once grounded, movementReduction is between 0.1 and 1.
        Assert.InRange(Walker.movementReduction, 0.1f, 1f);
    }

    [Fact]
    public void GrabTurnPullAndDropAStick()
    {
        Start();
        Look(22.5f, -17.5f); // down at the stick front-right
        Play.Run("frames 2");
        // Looking at a grabbable piece shows the grab hint before anything is clicked.
        Assert.True(Shown("GrabThingHint"));
        Assert.Contains("[audio] GrabObject", Hold("Mouse0", 2, 5));
        Assert.Equal("Stick1", Grabber.grabbedObject.name);
        Assert.True(Shown("ManipulateObjectHint"));
        // The held stick wears the Highlight material.
        Assert.Equal("Highlight", Part<MeshRenderer>("Stick1").sharedMaterial.name);

        Input.SetAxis("Mouse Y", 0.5f); // look up slowly: the stick follows the hold point
        // Looking up slowly for 30 frames, then 20 still frames, lifts the stick to between 1 and
        // 1.6.
        Play.Run("frames 30");
        Input.SetAxis("Mouse Y", 0f);
        Play.Run("frames 20");
        Assert.InRange(At("Stick1").y, 1f, 1.6f);

        var turned = Play.Find("Stick1").transform.rotation;
        Input.SetAxis("Mouse X", 0.2f);
        // Mouse X while Mouse1 is held turns the stick instead of the view: 20 frames at 0.2 give
        // 15 to 25 degrees.
        Play.Run("press Mouse1", "frames 20", "release Mouse1");
        Input.SetAxis("Mouse X", 0f);
        Play.Run("frames 30");
        Assert.InRange(Quaternion.Angle(turned, Play.Find("Stick1").transform.rotation), 15f, 25f);

        var eye = At("Main Camera");
        // TempPivot is the hold point; its distance from the camera measures how far out the piece
        // is held.
        float near = Vector3.Distance(eye, At("TempPivot"));
        Scroll(0.3f, 30);
        float far = Vector3.Distance(eye, At("TempPivot"));
        // A scroll of 0.3 moves the hold point 0.85 to 0.95 further out.
        Assert.InRange(far - near, 0.85f, 0.95f);
        Scroll(5f, 1); // past the furthest hold: refused
        // A scroll of 5 would pass the furthest hold, so the distance stays as it was, to three
        // decimals.
        Assert.Equal(far, Vector3.Distance(eye, At("TempPivot")), 3);

        Rigidbody released = null;
        // The listener receives the released body, checked below as Stick1.
        Grabber.OnObjectReleased.AddListener(body => released = body);
        Hold("Mouse0", 2, 60);
        Assert.Null(Grabber.grabbedObject);
        Assert.Equal("Stick1", released.name);
        Assert.False(Shown("ManipulateObjectHint"));
        // Once released, the stick falls below 0.5.
        Assert.True(At("Stick1").y < 0.5f);
    }

    [Fact]
    public void HoldFForAGhostReleaseToSpawnAndGrab()
    {
        Start();
        Play.Run("press F", "frames 5");
        // A free spot keeps the warning ghost's renderer off while F is held.
        Assert.False(Part<MeshRenderer>("StickGhost(Clone)").enabled); // free spot: the warning ghost stays hidden
        var spawn = Play.Run("release F", "frames 5");
        Assert.Contains("Stick spawned! Total sticks: 1", spawn);
        Assert.Contains("[audio] SpawnPlank", spawn);
        Assert.Null(Play.Find("StickGhost(Clone)"));
        Assert.Equal("Stick(Clone)", Grabber.grabbedObject.name);
        // The new stick is placed at StickPosition, within 1 cm, and held.
        Assert.True(Vector3.Distance(At("StickPosition"), At("Stick(Clone)")) < 0.01f);

        Assert.Contains("Plank spawned! Total planks: 1", Hold("G"));
        // Spawning a plank with G removes the stick being held and holds the plank.
        Assert.Null(Play.Find("Stick(Clone)")); // the held stick made way
        Assert.Equal("Plank(Clone)", Grabber.grabbedObject.name);
        Assert.Equal("1", Part<TextMeshProUGUI>("PlanksStat").text);
    }

    [Fact]
    public void AThrownStickEmbedsInTheWallAndComesOutWhenGrabbed()
    {
        Start();
        bool attached = false;
        Grabber.OnStickAttached.AddListener(() => attached = true);
        var (stick, output) = ThrowStick();
        Assert.Contains("[audio] StickImpact", output);
        // The embed sets isEmbeddedInWall, fires OnStickAttached and makes the body kinematic.
        Assert.True(stick.isEmbeddedInWall && attached);
        Assert.True(stick.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(Grabber.grabbedObject);
        Assert.InRange(stick.transform.position.z, 2.9f, 3.2f); // its end 0.3 m into the wall's face at 3.5

        Look(4.55f, -3.4f); // at its outer part
        // Grabbing the embedded stick frees it: no longer embedded, no longer kinematic, and held.
        Assert.Contains("Unstuck from wall.", Hold("Mouse0", 2, 5));
        Assert.False(stick.isEmbeddedInWall || stick.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(stick.GetComponent<Rigidbody>(), Grabber.grabbedObject);
    }

    [Fact]
    public void RopeAHeldStickToAnEmbeddedOne()
    {
        Start();
        var (wallStick, _) = ThrowStick();
        // Step back six frames, then look at the embedded stick's outer end, where the new stick
        // is spawned.
        Hold("S", 6, 20);
        Look(4.1f, -3f); // at the embedded stick's outer end
        Hold("F");
        var stick = Grabber.grabbedObject.GetComponent<StickMechanics>();
        // A bare object serves as the rope prefab, so its clone can be found after attaching.
        stick.ropeVisualPrefab = Host.MakePrefab(new GameObject("Rope"));
        // E with a held stick aimed at the embedded one starts adjusting: a LineRenderer is added,
        // the grabber lets go and the camera is frozen.
        Hold("E", 1, 2);
        Assert.True(stick.isAdjusting);
        Assert.NotNull(stick.GetComponent<LineRenderer>());
        Assert.Null(Grabber.grabbedObject);
        Assert.False(Walker.cameraCanMove);
        // The held stick's closest point lies on the embedded stick's start point, within 1 cm.
        Assert.True(Vector3.Distance(stick.GetClosestPoint(wallStick.startPoint.position).position, wallStick.startPoint.position) < 0.01f);

        var held = stick.transform.rotation;
        Input.SetAxis("Mouse X", 0.2f);
        // With the camera frozen, Mouse X turns the stick being adjusted.
        Play.Run("frames 10");
        Input.SetAxis("Mouse X", 0f);
        Assert.NotEqual(held, stick.transform.rotation);
        Hold("Mouse0", 2, 20);
        // Mouse0 confirms the attachment: the new stick is attached, the wall stick becomes its
        // attacher, adjusting ends and the camera moves again.
        Assert.True(stick.isAttached && wallStick.isAttacher && !stick.isAdjusting);
        Assert.True(Walker.cameraCanMove);
        Assert.NotNull(Play.Find("Rope(Clone)"));

        Look(14.3f, -12.85f); // grabbing Stick1 leaves the rope as it is
        // Grabbing another piece and dropping it leaves the rope, its LineRenderer and the
        // attachment as they were.
        Hold("Mouse0", 2, 5);
        Assert.Equal("Stick1", Grabber.grabbedObject.name);
        Assert.True(stick.isAttached && stick.GetComponent<LineRenderer>() != null);
        Hold("Mouse0", 2, 5);
        // Look is relative, so this turns the view back onto the roped stick.
        Look(-14.3f, 12.85f);

        // Grabbing the roped stick detaches both sticks, removes the LineRenderer and destroys the
        // rope clone.
        Hold("Mouse0", 2, 5); // regrab
        Assert.Equal(stick.GetComponent<Rigidbody>(), Grabber.grabbedObject);
        Assert.False(stick.isAttached || wallStick.isAttacher);
        Assert.Null(stick.GetComponent<LineRenderer>());
        Assert.Null(Play.Find("Rope(Clone)"));
    }

    [Fact]
    public void NailTwoTouchingPlanks()
    {
        Start();
        Look(-22.5f, -13.2f); // at the crossing of the two planks front-left
        var nail = Hold("E", 1, 2);
        Assert.Contains("[audio] NailHit", nail);
        Assert.Contains("Nailed! Total nails: 1", nail);
        // The joint sits on Plank2 and connects to Plank1's body.
        var joint = Part<ConfigurableJoint>("Plank2");
        Assert.Equal("Plank1", joint.connectedBody.name);
        Assert.Equal(1250f, joint.breakForce); // 2500 and 1500 shared by a cluster of two
        Assert.Equal(750f, joint.breakTorque);
        Assert.NotNull(Play.Find("Plank2/Nail(Clone)"));
        // One nail adds 10 to the nails score.
        Assert.Equal("10", Part<TextMeshProUGUI>("NailsTotalScoreStat").text);
    }

    [Fact]
    public void StoreRetrieveAndSwapInventoryPieces()
    {
        Start();
        foreach (var piece in new[] { "Stick1", "Plank1", "Plank2", "Suitcase" })
            Play.Run($"send Player StoreObjectInInventory {piece}");
        Play.Run("frames 1");
        // Stored pieces are deactivated.
        Assert.False(Play.Find("Stick1").activeSelf || Play.Find("Plank2").activeSelf);
        Assert.True(Shown("Suitcase")); // three slots only
        // Slots fill in the order stored: Stick1, Plank1, Plank2.
        Assert.Equal(new[] { "StickIcon", "PlankIcon", "PlankIcon" }, new[] { "Slot1", "Slot2", "Slot3" }.Select(s => Part<Image>(s).sprite.name));

        // Retrieving index 0 brings Stick1 back near StickPosition; the planks move to indices 0
        // and 1, Slot1 and Slot2, so Slot3's image turns off.
        Play.Run("send Player RetrieveObject 0", "frames 1");
        Assert.True(Shown("Stick1"));
        Assert.True(Vector3.Distance(At("StickPosition"), At("Stick1")) < 0.1f);
        Assert.False(Part<Image>("Slot3").enabled);

        // Swapping index 0 stores Stick1 there and takes out Plank1, which now holds index 0,
        // placing it at PlankPosition.
        Play.Run("send Player SwapObject 0 Stick1", "frames 1");
        Assert.False(Play.Find("Stick1").activeSelf);
        Assert.Equal("StickIcon", Part<Image>("Slot1").sprite.name);
        Assert.Equal(At("PlankPosition"), At("Plank1"));
        // An index past the three slots logs a warning.
        Assert.Contains("[warning] SwapObject: index mimo rozsah", Play.Run("send Player SwapObject 5 Plank1"));
    }

    [Fact]
    public void CarryTheSuitcaseAndPutItDown()
    {
        Start();
        Look(45f, -21f); // down at the suitcase on the right
        Play.Run("frames 2");
        // Looking at the suitcase shows its pickup hint; picking the suitcase up hides the hint.
        Assert.True(Shown("PickupKuferHint"));
        Assert.Contains("[audio] DarcekPickup", Hold("Mouse0", 2, 30));
        Assert.False(Shown("PickupKuferHint"));
        // Carrying the suitcase turns sprint off.
        Assert.True(Walker.isholdingSuitcase && !Walker.enableSprint);
        Assert.True(Vector3.Distance(At("Main Camera"), At("Suitcase")) < 1.6f);
        // The suitcase is held within 1.6 of the camera with its box collider off.
        Assert.False(Part<BoxCollider>("Suitcase").enabled);

        Assert.Contains("[audio] DarcekDrop", Hold("Mouse0", 2, 60));
        // Dropping the suitcase restores sprint, and the suitcase lands below 0.5.
        Assert.True(Walker.enableSprint && !Walker.isholdingSuitcase);
        Assert.True(At("Suitcase").y < 0.5f);
    }

    [Fact]
    public void DeliveringTheSuitcaseWinsButUploadsNothingSignedOut()
    {
        Start();
        // A new authentication service means no one is signed in.
        AuthenticationService.Instance = new AuthenticationService();
        var (walk, drop) = Deliver();
        Assert.DoesNotContain("Victory", walk); // the player on the goal is no delivery
        Assert.Contains("[audio] Victory", drop);
        // Victory tries the leaderboard upload named after the level; signed out, it ends in a
        // warning, and the next-level screen shows.
        Assert.Contains("Trying to upload to leaderboard: Level2_leaderboard", drop);
        Assert.Contains("[warning]", drop);
        Assert.True(Shown("NextLevel"));
    }

    [Fact]
    public void StatsShowMoneyTimeAttemptAndPieces()
    {
        Start(GameMode.BudgetMode);
        Hold("F");
        // Two seconds after buying one stick at 10 in the budget mode.
        var screen = Play.Run("wait 2", "show");
        // RestartCountStat shows the attempt, 1 with no restarts, and a stick scores 2.
        foreach (var line in new[] { "MoneySpentStat: \"10$\"", "ElapsedTimeStat: \"00:02\"", "RestartCountStat: \"1\"",
                     "SticksStat: \"1\"", "SticksTotalScoreStat: \"2\"", "PlanksStat: \"0\"", "NailsTotalScoreStat: \"0\"" })
            Assert.Contains("HUD/Stats/" + line, screen);
        // Moving the private start time back 3725 s gives 3725 = 3600 + 120 + 5, so 01:02:05;
        // under an hour, only minutes and seconds show, as in 00:02 above.
        typeof(GameManager).GetField("startTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameManager.Instance, Time.time - 3725f);
        Play.Run("frames 1");
        Assert.Equal("01:02:05", Part<TextMeshProUGUI>("ElapsedTimeStat").text);
    }

    [Fact]
    public void TheHazardRespawnsThePlayerAndResetReturnsTheStick()
    {
        Start();
        Hold("A", 70, 1); // strafe left into the hazard
        // The respawn counts one restart, shown as attempt 2, and puts the player back near x 0.
        Assert.Equal(1, GameManager.Instance.RestartCount);
        Assert.Equal("2", Part<TextMeshProUGUI>("RestartCountStat").text);
        Assert.InRange(At("Player").x, -1.5f, 0.1f);

        Play.Find("Stick1").transform.position = new Vector3(3f, 0.1f, -3f);
        // After 0.5 s the stick has not moved yet; by 1.1 s it is at StickReset, kinematic, and
        // the log says so.
        Play.Run("send Stick1 ResetPosition", "wait 0.5");
        Assert.Equal(3f, At("Stick1").x);
        Assert.Contains("Object position reset to target", Play.Run("wait 0.6"));
        Assert.Equal(At("StickReset"), At("Stick1"));
        Assert.True(Part<Rigidbody>("Stick1").isKinematic);
    }

    [Fact]
    public void JumpOnlyFromTheGroundAndNoWalkingWhileBlocked()
    {
        Start();
        Play.Run("press Space", "frames 5", "release Space", "frames 3");
        // Space pressed three frames after the first jump's release finds the player still in the
        // air, so there is no jump sound.
        Assert.DoesNotContain("[audio] Jump", Hold("Space", 5, 5)); // in the air
        // After landing, toggleMovement blocks walking.
        Play.Run("frames 60", "send Player toggleMovement");
        var blocked = Hold("W", 20, 1);
        // W moves the player nowhere and plays no footsteps, but shows the cannot-walk hint, which
        // is gone after 1.1 s.
        Assert.Equal(0f, At("Player").z, 2);
        Assert.DoesNotContain("Footstep", blocked);
        Assert.True(Shown("CannotWalkYetHint"));
        Play.Run("wait 1.1");
        Assert.False(Shown("CannotWalkYetHint"));
    }

    [Fact]
    public void StraighteningSnapsANearlyAlignedPieceAndDropsOneFarOff()
    {
        Start();
        Hold("F");
        Input.SetAxis("Mouse X", 0.2f);
        Play.Run("press Mouse1", "frames 15", "release Mouse1");
        Input.SetAxis("Mouse X", 0f);
        Play.Run("frames 20");
        var stick = Play.Find("Stick(Clone)").transform;
        // Fifteen frames of Mouse X at 0.2 with Mouse1 held turn the new stick 10 to 20 degrees
        // off its hold rotation.
        Assert.InRange(Quaternion.Angle(stick.rotation, Play.Find("StickPosition").transform.rotation), 10f, 20f);
        Hold("R", 2, 60);
        // R straightens the stick to within 2 degrees and keeps it held.
        Assert.True(Quaternion.Angle(stick.rotation, Play.Find("StickPosition").transform.rotation) < 2f);
        Assert.Equal("Stick(Clone)", Grabber.grabbedObject.name);

        Hold("Mouse0", 2, 60); // drop it, then take the stick lying on the ground
        Look(22.5f, -17.5f);
        Hold("Mouse0", 2, 5);
        Assert.Equal("Stick1", Grabber.grabbedObject.name);
        Hold("R", 2, 5); // far from any aligned turn: the pull is too strong and it falls
        Assert.Null(Grabber.grabbedObject);
    }

    [Fact]
    public void SpawningIsRefusedWhileCarryingTheSuitcaseAndAtABlockedSpot()
    {
        Start();
        Look(45f, -21f);
        Hold("Mouse0", 2, 5);
        Hold("G");
        // G while carrying the suitcase shows its hint and makes no ghost; the hint is gone after
        // 2.1 s.
        Assert.True(Shown("CannotSpawnWhileHoldingSuitcaseHint"));
        Assert.Null(Play.Find("PlankGhost(Clone)"));
        Play.Run("wait 2.1");
        Assert.False(Shown("CannotSpawnWhileHoldingSuitcaseHint"));

        Hold("Mouse0", 2, 30);
        Look(-45f, 21f);
        Hold("W", 40, 5); // up against the wall
        Play.Run("press F", "frames 5");
        // Against the wall the ghost shows, and releasing F spawns nothing, holds nothing and
        // counts no stick.
        Assert.True(Part<MeshRenderer>("StickGhost(Clone)").enabled);
        Assert.DoesNotContain("spawned", Play.Run("release F", "frames 5"));
        Assert.Null(Grabber.grabbedObject);
        Assert.Equal(0, Part<ScoreManager>("ScoreManager").SticksUsed);
    }

    [Fact]
    public void BudgetModeChargesSpawnsAndRefusesPastTheLevelBudget()
    {
        Start(GameMode.BudgetMode); // the second level's budget is 50
        Assert.Equal("Budget Left: 50$", Part<TextMeshProUGUI>("BudgetText").text);
        foreach (var key in new[] { "F", "G", "G" })
        {
            Hold(key);
            Hold("Mouse0", 2, 60); // drop it and let it fall clear of the next spawn
        }
        Assert.Equal(40, GameManager.Instance.TotalMoneySpent); // 10, then 15 twice
        var refused = Hold("G");
        // 40 spent of 50 leaves 10, short of the plank's 15, so the spawn is refused with a
        // message and the error sound.
        Assert.Contains("Cannot spawn plank, not enough money!", refused);
        Assert.Contains("[audio] ErrorSound", refused);
        Hold("F");
        // A stick's 10 fits exactly and leaves 0, so the next stick is refused too.
        Assert.Equal("Budget Left: 0$", Part<TextMeshProUGUI>("BudgetText").text);
        Assert.Contains("not enough money", Hold("F"));
    }

    [Fact]
    public void ANailFailsAtTheSkyAStickAndBareGroundAndJoinsAPairOnce()
    {
        Start();
        int failed = 0;
        Part<ConnectPhysicObjects>("ConnectPhysicObjects").OnFailedNail.AddListener(() => failed++);
        Look(0f, -25f); // the ground: no body to nail
        Hold("E", 1, 2);
        Look(22.5f, 7.5f); // the stick front-right
        Hold("E", 1, 2);
        Look(0f, 30f); // the sky
        Hold("E", 1, 2);
        Assert.Equal(2, failed); // the ground and the stick; a miss shows the hint alone
        Assert.True(Shown("CantPlaceNailHereHint"));
        // None of the three attempts placed a nail.
        Assert.Null(Play.Find("Nail(Clone)"));

        Look(-45f, -25.7f); // at the two planks

        Hold("E", 1, 2);
        Assert.Contains("[audio] NailHit", Hold("E", 1, 2)); // a second nail into the same pair
        // The second nail into the same pair adds no joint and no nail count.
        Assert.Single(Play.Find("Plank2").GetComponents<Joint>());
        Assert.Equal(1, Part<ScoreManager>("ScoreManager").NailsUsed);
    }

    [Fact]
    public void AStickEmbedsOnlyWhenFastIntoTheWallLayer()
    {
        Start();
        Hold("A", 42, 30); // before the stone
        Hold("F");
        var stick = Grabber.grabbedObject.GetComponent<StickMechanics>();
        var output = Scroll(1f, 20);
        // A fast throw at the stone plays the stone sound, does not embed and leaves the stick
        // held.
        Assert.Contains("[audio] StoneImpact", output);
        Assert.False(stick.isEmbeddedInWall);
        Assert.Equal(stick.GetComponent<Rigidbody>(), Grabber.grabbedObject);

        Hold("D", 42, 30); // back before the wall, then walk the held stick into it
        // Pull the hold point in, then walk the held stick into the wall slowly: no stick impact
        // and no embed.
        Scroll(-1f, 30);
        Assert.DoesNotContain("StickImpact", Hold("W", 40, 10));
        Assert.False(stick.isEmbeddedInWall);
        Assert.Equal(stick.GetComponent<Rigidbody>(), Grabber.grabbedObject);
    }

    [Fact]
    public void TheHazardDestroysPiecesReloadsWithTheSuitcaseAndWarnsWithoutARespawn()
    {
        Start();
        Look(-45f, 0f);
        Hold("G");
        var plank = Play.Find("Plank(Clone)");
        Hold("W", 70, 1);
        // A held plank walked into the hazard is destroyed, and the respawn counts one restart.
        Assert.True(plank == null); // destroyed on the hazard
        Assert.Equal(1, GameManager.Instance.RestartCount);

        // With no respawn point name, the hazard only warns, and the count stays at 1.
        Part<RestartOnCollision>("Hazard").respawnPointName = null;
        Look(-45f, 0f); // the respawn faced the player ahead again
        Assert.Contains("[warning] Respawn point '' not found", Hold("W", 75, 1));
        Assert.Equal(1, GameManager.Instance.RestartCount);

        Play.Find("Player").transform.position = new Vector3(0f, 1f, 0f);
        // Back at the start, turn 90 to the right and down to the suitcase.
        Look(90f, -21f); // back at the start, down at the suitcase
        Hold("Mouse0", 2, 2);
        Look(-90f, 21f);
        // Walking into the hazard with the suitcase reloads Level2, which puts the suitcase within
        // 1 cm of (1.6, 0.25, 0).
        Assert.Contains("Scene loaded: Level2", Hold("W", 90, 1)); // into the hazard with the suitcase
        Assert.True(Vector3.Distance(new Vector3(1.6f, 0.25f, 0f), At("Suitcase")) < 0.01f);
    }

    [Fact]
    public void DeliveringWhileSignedInUploadsTheScore()
    {
        Start();
        AuthenticationService.Instance = new AuthenticationService();
        LeaderboardsService.Instance = new LeaderboardsService();
        try
        {
            // Wait blocks until each service call finishes, so the sign-up is done before the
            // delivery.
            UnityServices.InitializeAsync().Wait();
            AuthenticationService.Instance.SignUpWithUsernamePasswordAsync("carrier", "secret1").Wait();
            Hold("F"); // one stick: 2 points, and under 10 s adds less than one more
            Hold("Mouse0", 2, 30);
            Assert.Contains("Uploaded score", Deliver().drop);
            var best = LeaderboardsService.Instance.GetScoresAsync("Level2_leaderboard").Result.Results;
            // Exactly one entry is stored, with a score of 2.0.
            Assert.Equal(2.0, Assert.Single(best).Score);
        }
        finally
        {
            // The service instances are static, so fresh ones are put back even when an assertion
            // fails, leaving later tests signed out.
            AuthenticationService.Instance = new AuthenticationService();
            LeaderboardsService.Instance = new LeaderboardsService();
        }
    }
}
