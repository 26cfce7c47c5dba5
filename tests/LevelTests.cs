/*
 * Drives a level through the shared Play helpers and checks the gameplay it produces: the fade-in
 * and start timing, movement and stuns, the robber's cloak, carrying, dropping and delivering
 * bags, scoring, the guard's pulse and tags, and the lighting, shadow casters and camera shake.
 * Each test starts from the title screen with NewGame or Load. It moves time on with Engine.Run or
 * single Engine.Frame calls, and acts as players and physics with Press, Engine.Hold and Release,
 * Engine.Touch and Engine.Hit. Most waits end just before or just after a threshold, so the
 * asserts pin down when a change happens.
 */
using System;
using System.Linq;
using NUnit.Framework;
using SinputSystems;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// A level's start, moving, the cloak, bags, the drop-off, the pulse, stuns and the level's dressing
/// </summary>
public class LevelTests : Play
{
    /// <summary>
    /// Whether each tag icon's X is shown
    /// </summary>
    static bool[] TagMarks()
    {
        // Each child of RobberTags is a tag icon whose first child holds the X image, so the array
        // reads in tag order; after one tag it is {true, false, false}.
        return Children<Transform>("Canvas/RobberTags").Select(t => t.GetChild(0).GetComponent<Image>().enabled).ToArray();
    }

    [Test]
    public void LevelStartFadesThePlayersInThenSpawnsBagsAndStartsPlay()
    {
        // NewGame(0) stops right after the level loads, before the fade-in has begun, so both
        // bodies and the spotlight are still fully clear.
        NewGame(0);
        SpriteRenderer robberBody = Get<SpriteRenderer>("Robber/BodySprite");
        SpriteRenderer guardBody = Get<SpriteRenderer>("Guard/BodySprite");
        Light spotlight = Get<Light>("Guard/Pulse/Spotlight");
        var gameManager = Get<GameManager>("GameManager");
        Assert.That(new[] { robberBody.color, guardBody.color, spotlight.color }, Is.All.EqualTo(Color.clear));
        Assert.That(Get<ParticleSystem>("Robber/ParticleTrail").isPlaying, Is.False);

        // At 1.2 s the fade-in is complete: every alpha is 1 and both players' particle trails are
        // playing.
        Engine.Run(1.2f);
        Assert.That(new[] { robberBody.color.a, guardBody.color.a, spotlight.color.a }, Is.All.EqualTo(1));
        Assert.That(Get<ParticleSystem>("Robber/ParticleTrail").isPlaying && Get<ParticleSystem>("Guard/Rearparticles").isPlaying);

        // By 2.5 s every spawner holds a bag and both players have control. The start sound is
        // loaded, but the music has not started yet.
        Engine.Run(1.3f);
        Assert.That(gameManager.baggageSpawners.Select(s => s.GetComponentInChildren<Baggage>()), Has.None.Null);
        Assert.That(Get<PlayerControl>("Robber").enabled && Get<PlayerCloaking>("Robber").enabled && Get<PlayerControl>("Guard").enabled);
        Assert.That(gameManager.GetComponent<AudioSource>().clip, Is.SameAs(gameManager.startSound));
        Assert.That(gameManager.musicSource.isPlaying, Is.False);
        // The music starts somewhere between 2.5 s and 3.6 s of level time.
        Engine.Run(1.1f);
        Assert.That(gameManager.musicSource.isPlaying);
    }

    [Test]
    public void HeldKeysPushAndTurnThePlayerUnlessStunned()
    {
        // The default 2.5 s of NewGame is long enough that player control is already enabled.
        NewGame();
        var control = Get<PlayerControl>("Robber");
        var body = Get<Rigidbody2D>("Robber");
        string[] keys = { ControllerManager.getPlayerUpKey(1), ControllerManager.getPlayerRightKey(1) };

        Array.ForEach(keys, Engine.Hold);
        Engine.Frame();
        // Holding up and right splits the input force evenly over both axes, so each axis gets
        // InputForce/√2, and one frame changes velocity by force·deltaTime/mass. For example,
        // force 10, deltaTime 0.02 and mass 1 give about 0.141 on each axis.
        float push = control.InputForce * Time.deltaTime / body.mass / MathF.Sqrt(2);
        Assert.That(new[] { body.velocity.x, body.velocity.y }, Is.EqualTo(new[] { push, push }).Within(1e-4));
        // Holding the keys also turns the body, so its angular velocity goes negative.
        Assert.That(body.angularVelocity, Is.LessThan(0));

        // While stunned, the held keys add nothing, so for the next second the velocity stays
        // exactly what it was at the moment of the stun.
        control.Stun(2);
        Vector2 stunnedVelocity = body.velocity;
        Engine.Run(1);
        Array.ForEach(keys, Engine.Release);
        Assert.That(body.velocity, Is.EqualTo(stunnedVelocity));
    }

    [Test]
    public void JoinedPlayersMoveThroughTheirSinputSlots()
    {
        // When gamepad 7 presses Fire1 on the title screen it joins as the robber's player. The
        // keyboard player still steers the guard, and the w key pushes it up, as the positive y
        // velocity below shows.
        Load("TitleScreen");
        Press(InputDeviceSlot.gamepad7, "Fire1");
        Click("NewGameButton");
        Engine.Frame();
        // This is the same wait as NewGame, so both players have control when the keys are held.
        Engine.Run(2.5f);

        Engine.Hold(InputDeviceSlot.gamepad7, "Right");
        Engine.Hold("w");
        Engine.Frame();
        Engine.Release(InputDeviceSlot.gamepad7, "Right");
        Engine.Release("w");

        Assert.That(Get<Rigidbody2D>("Robber").velocity.x, Is.GreaterThan(0));
        Assert.That(Get<Rigidbody2D>("Guard").velocity.y, Is.GreaterThan(0));
    }

    [Test]
    public void TheCloakFadesAndFireRevealsForRevealTime()
    {
        NewGame();
        var cloaking = Get<PlayerCloaking>("Robber");
        SpriteRenderer body = Get<SpriteRenderer>("Robber/BodySprite");
        // A further 2.1 s past the start lets the cloak fade the robber fully clear and stop its
        // trail.
        Engine.Run(2.1f);
        Assert.That(body.color, Is.EqualTo(Color.clear));
        Assert.That(Get<ParticleSystem>("Robber/ParticleTrail").isPlaying, Is.False);

        // Player 1's fire key reveals the robber and plays the reveal sound.
        Press(ControllerManager.getPlayerFireKey(1));
        Assert.That(Get<AudioSource>("Robber").clip, Is.SameAs(cloaking.onRevealSound));
        // At 3/8 of RevealTimeSeconds the robber is fully visible. The remaining 5/8, plus a 0.05
        // s margin, brings it back to clear, so one reveal lasts RevealTimeSeconds in total.
        Engine.Run(cloaking.RevealTimeSeconds * 3 / 8);
        Assert.That(body.color.a, Is.EqualTo(1));
        Engine.Run(cloaking.RevealTimeSeconds * 5 / 8 + 0.05f);
        Assert.That(body.color, Is.EqualTo(Color.clear));

        // After RevealImmediatePermanant the robber stays visible: firing and then waiting 2 s no
        // longer fades it.
        cloaking.RevealImmediatePermanant();
        Press(ControllerManager.getPlayerFireKey(1));
        Engine.Run(2);
        Assert.That(body.color.a, Is.EqualTo(1));
    }

    [Test]
    public void OnlyTouchingSomethingButABagOrAWallReveals()
    {
        // NewGame(4.5f) gives the cloak time to fade the robber fully before any contact is made.
        NewGame(4.5f);
        SpriteRenderer body = Get<SpriteRenderer>("Robber/BodySprite");
        var robberCollider = body.GetComponent<Collider2D>();

        // Touching a wall or a bag leaves the robber clear. Touching the guard's body reveals it
        // within 0.3 s.
        Engine.Touch(robberCollider, Get<Collider2D>("WallTop"));
        Engine.Touch(robberCollider, Bag("Spawner1").GetComponent<Collider2D>());
        Engine.Run(0.3f);
        Assert.That(body.color, Is.EqualTo(Color.clear));

        Engine.Touch(robberCollider, Get<Collider2D>("Guard/BodySprite"));
        Engine.Run(0.3f);
        Assert.That(body.color.a, Is.EqualTo(1));
    }

    [Test]
    public void TouchingABagCarriesItAndDropBagFreesIt()
    {
        NewGame();
        var holder = Get<BaggageHandling>("Robber/BagHolder");
        var robberBody = Get<Rigidbody2D>("Robber");
        float robberMass = robberBody.mass;
        Baggage bag = Bag("Spawner1");
        float weight = bag.baggageAttributes.weight;

        // One frame after the holder touches the bag, the bag is parented to the holder and sits
        // at its position. It has lost its Rigidbody2D, moved to layer 0, recorded player 1 as the
        // last to touch it, and added its weight to the robber's mass.
        Engine.Touch(holder.GetComponent<Collider2D>(), bag.GetComponent<Collider2D>());
        Engine.Frame();
        Assert.That(bag.transform.parent, Is.SameAs(holder.transform));
        Assert.That(bag.transform.position, Is.EqualTo(holder.transform.position));
        Assert.That(bag.GetComponent<Rigidbody2D>() == null && bag.gameObject.layer == 0 && bag.LastTouchedPlayer == 1);
        Assert.That(robberBody.mass, Is.EqualTo(robberMass + weight));
        Assert.That(holder.GetComponent<AudioSource>().isPlaying);

        // DropBag unparents the bag and gives it a new Rigidbody2D with no gravity, the bag's
        // weight as mass, drag 10 and angular drag 0.5. It also puts the bag on layer 11 and takes
        // the weight back off the robber.
        holder.DropBag();
        var bagBody = bag.GetComponent<Rigidbody2D>();
        Assert.That(bag.transform.parent, Is.Null);
        Assert.That(new[] { bagBody.gravityScale, bagBody.mass, bagBody.drag, bagBody.angularDrag }, Is.EqualTo(new[] { 0, weight, 10, 0.5f }));
        Assert.That(bag.gameObject.layer, Is.EqualTo(11));
        Assert.That(robberBody.mass, Is.EqualTo(robberMass));
    }

    [Test]
    public void ASecondBagADroppedOffBagAndBagsSoonAfterADropAreIgnored()
    {
        NewGame();
        var holder = Get<BaggageHandling>("Robber/BagHolder");
        var holderCollider = holder.GetComponent<Collider2D>();
        Baggage first = Bag("Spawner1");
        Baggage second = Bag("Spawner2");

        // Right after StealBag, a touch does not pick up the bag. After 1.1 s the first bag is
        // picked up, and the second, touched while the holder already has one, stays under
        // Spawner2.
        holder.StealBag();
        Engine.Touch(holderCollider, first.GetComponent<Collider2D>());
        Assert.That(holder.hasBag(), Is.False);
        Engine.Run(1.1f);
        Engine.Touch(holderCollider, first.GetComponent<Collider2D>());
        Engine.Touch(holderCollider, second.GetComponent<Collider2D>());
        Assert.That(second.transform.parent.name, Is.EqualTo("Spawner2"));

        // Dropping also blocks pickups for a while, so an immediate touch on the second bag fails.
        holder.DropBag();
        Engine.Touch(holderCollider, second.GetComponent<Collider2D>());
        Assert.That(holder.hasBag(), Is.False);
        Engine.Run(1.1f);
        // Once the first bag has touched Dropoff it stays there when touched. The second bag,
        // after the wait, is picked up again.
        Engine.Touch(first.GetComponent<Collider2D>(), Get<Collider2D>("Dropoff"));
        Engine.Touch(holderCollider, first.GetComponent<Collider2D>());
        Assert.That(first.transform.parent.name, Is.EqualTo("Dropoff"));

        Engine.Touch(holderCollider, second.GetComponent<Collider2D>());
        Assert.That(holder.hasBag());
    }

    [Test]
    public void SpawnersTakeTurnsWithThePrefabsAndSpawnAgainAfterADropOff()
    {
        NewGame();
        BaggageSpawner[] spawners = Get<GameManager>("GameManager").baggageSpawners;
        GameObject[] prefabs = spawners[0].BaggagePrefabs;
        // Maps a spawner to the index of the prefab whose name matches its waiting bag. It gives
        // -1 when the spawner holds no bag, because the null name matches no prefab.
        Func<BaggageSpawner, int> prefab = s => Array.FindIndex(prefabs, p => p.name == s.GetComponentInChildren<Baggage>()?.name);
        int first = prefab(spawners[0]);
        // The spawners take the prefabs in turn, wrapping over three. If the first got prefab 2,
        // the next two get (2+1)%3 = 0 and (2+2)%3 = 1.
        Assert.That(spawners.Select(prefab), Is.EqualTo(new[] { first, (first + 1) % 3, (first + 2) % 3 }));
        Assert.That(spawners.Select(s => s.GetComponentInChildren<Baggage>().originalSpawner), Is.EqualTo(spawners));
        Assert.That(spawners.Select(s => s.GetComponentInChildren<Baggage>().transform.position), Is.EqualTo(spawners.Select(s => s.transform.position)));
        Assert.That(Get<ParticleSystem>("Spawner1/SpawnParticles").isPlaying && Get<AudioSource>("Spawner1").isPlaying);

        // After a delivery the spawner is still empty at 1.9 s, and by 2.1 s it holds a new bag of
        // the same prefab it spawned first.
        Deliver(Bag("Spawner1"));
        Engine.Run(1.9f);
        Assert.That(prefab(spawners[0]), Is.EqualTo(-1));
        Engine.Run(0.2f);
        Assert.That(prefab(spawners[0]), Is.EqualTo(first));
    }

    [Test]
    public void DroppedOffBagsScoreForTheRobberUntilTheRoundEnds()
    {
        NewGame();
        var scoreManager = Get<ScoreManager>("ScoreManager");
        Baggage bag = Bag("Spawner1");
        int points = bag.baggageAttributes.points;

        // A delivery scores the bag's points at once and colours that many score images in the
        // robber's colour. The bag object is destroyed about a second later.
        Deliver(bag);
        Assert.That(Get<BaggageHandling>("Robber/BagHolder").hasBag(), Is.False);
        Assert.That(bag.isDroppedOff);
        Assert.That(bag.transform.position, Is.EqualTo(Engine.Find("Dropoff").transform.position));
        Assert.That(scoreManager.GetRobberScore(), Is.EqualTo(points));
        Assert.That(Children<Image>("Canvas/RobberScore").Count(i => i.color.Equals(scoreManager.robberScoreColor)), Is.EqualTo(points));
        Engine.Run(1.05f);
        Assert.That(bag == null);

        // Keeps delivering whichever spawner has a bag until the score reaches MaxPointsPerRound.
        // The 20-try cap stops the loop if no bag turns up, and 1.1 s passes between tries.
        for (int tries = 0; tries < 20 && scoreManager.GetRobberScore() < GameGlobals.MaxPointsPerRound; tries++)
        {
            Baggage next = new[] { "Spawner1", "Spawner2", "Spawner3" }.Select(Bag).FirstOrDefault(b => b != null);
            if (next != null)
            {
                Deliver(next);
            }
            Engine.Run(1.1f);
        }
        // After reaching the point limit, the round-over screen is active and names the points
        // stolen.
        Engine.Run(1);
        Assert.That(Engine.Find("RoundOver").activeSelf);
        Assert.That(Text("RoundOver/Background/Content/RoundOverReason"), Is.EqualTo("Robber Stole 15 Points!"));
    }

    [Test]
    public void PointsForTheGuardAreRefused()
    {
        NewGame();
        var scoreManager = Get<ScoreManager>("ScoreManager");

        // Player 2's points are refused, so the robber's score stays at zero.
        scoreManager.AddPoints(2, 5);

        Assert.That(scoreManager.GetRobberScore(), Is.Zero);
    }

    [Test]
    public void ThePulseTagsTheRobberUntilTheRoundEnds()
    {
        NewGame();
        var pulse = Get<PlayerPulse>("Guard/Pulse");
        var particles = Get<ParticleSystem>("Guard/Pulse/PulseParticles");
        var robberCollider = Get<Collider2D>("Robber/BodySprite");
        Transform robber = Engine.Find("Robber").transform;
        Transform camera = Engine.Find("Main Camera").transform;
        Vector3 start = robber.position;
        Vector3 cameraStart = camera.position;

        // Player 2's fire key starts the pulse particles and sound, and turns the spotlight red
        // until PulseCooldownSeconds have passed.
        Press(ControllerManager.getPlayerFireKey(2));
        Assert.That(particles.isPlaying && pulse.GetComponent<AudioSource>().isPlaying);
        Assert.That(pulse.spotlight.color, Is.EqualTo(Color.red));
        Engine.Run(pulse.PulseCooldownSeconds + 0.05f);
        Assert.That(pulse.spotlight.color, Is.EqualTo(pulse.defaultSpotColor));

        // A pulse hit on the robber while it carries a bag drops the bag, marks the first tag and
        // shakes the camera. Within 0.6 s the robber is moved far off (x beyond 100), and 2 s
        // later it is back at its start with the camera at rest.
        PickUp(Bag("Spawner1"));
        Engine.Hit(particles, robberCollider);
        Engine.Frame();
        Assert.That(Get<BaggageHandling>("Robber/BagHolder").hasBag(), Is.False);
        Assert.That(TagMarks(), Is.EqualTo(new[] { true, false, false }));
        Assert.That(camera.position, Is.Not.EqualTo(cameraStart));
        Engine.Run(0.6f);
        Assert.That(robber.position.x, Is.GreaterThan(100));
        Engine.Run(2);
        Assert.That(robber.position, Is.EqualTo(start));
        Assert.That(camera.position, Is.EqualTo(cameraStart));

        // Two more hits 3.1 s apart bring the count to three tags, which ends the round with that
        // reason.
        for (int tag = 2; tag <= 3; tag++)
        {
            Engine.Run(3.1f);
            Engine.Hit(particles, robberCollider);
        }
        Engine.Run(1.1f);
        Assert.That(Text("RoundOver/Background/Content/RoundOverReason"), Is.EqualTo("Robber Tagged 3 times!"));
    }

    [Test]
    public void NoSecondPulseDuringTheCooldownAndNoSecondTagWhileRespawning()
    {
        NewGame();
        var pulse = Get<PlayerPulse>("Guard/Pulse");
        var particles = Get<ParticleSystem>("Guard/Pulse/PulseParticles");
        string fire = ControllerManager.getPlayerFireKey(2);

        Press(fire);
        // Stopping the particles means the later checks show only whether a new pulse started.
        // Halfway through the cooldown, fire does nothing; just after the cooldown it works again.
        particles.Stop();
        Engine.Run(pulse.PulseCooldownSeconds / 2);
        Press(fire);
        Assert.That(particles.isPlaying, Is.False);
        Engine.Run(pulse.PulseCooldownSeconds / 2 + 0.05f);
        Press(fire);
        Assert.That(particles.isPlaying);

        // A second hit 1 s after the first lands while the robber is still away, so only one tag
        // is marked.
        Engine.Hit(particles, Get<Collider2D>("Robber/BodySprite"));
        Engine.Run(1);
        Engine.Hit(particles, Get<Collider2D>("Robber/BodySprite"));
        Assert.That(TagMarks(), Is.EqualTo(new[] { true, false, false }));
    }

    [Test]
    public void TouchingTheGuardStunsItAndDestroyRemovesAPlayer()
    {
        NewGame(4.5f);
        var guard = Get<PlayerControl>("Guard");
        var guardBody = Get<Rigidbody2D>("Guard");
        string right = ControllerManager.getPlayerRightKey(2);

        // The robber touching the guard stuns it for about 2 s. With right held, the guard's x
        // velocity is still zero at 1.9 s and positive by 2.1 s.
        Engine.Touch(Get<Collider2D>("Robber/BodySprite"), Get<Collider2D>("Guard/BodySprite"));
        Assert.That(guard.onStunParticleSystem.isPlaying);
        Assert.That(guard.GetComponent<AudioSource>().clip, Is.SameAs(guard.onStunClip));
        Engine.Hold(right);
        Engine.Run(1.9f);
        Assert.That(guardBody.velocity.x, Is.Zero);
        Engine.Run(0.2f);
        Engine.Release(right);
        Assert.That(guardBody.velocity.x, Is.GreaterThan(0));

        var robber = Get<PlayerControl>("Robber");
        Engine.Run(1);
        // Stunning the cloaked robber while it carries a bag makes it drop the bag and become
        // visible within 0.6 s.
        PickUp(Bag("Spawner1"));
        Assert.That(Get<SpriteRenderer>("Robber/BodySprite").color, Is.EqualTo(Color.clear));
        robber.Stun(2);
        Engine.Run(0.6f);
        Assert.That(Get<BaggageHandling>("Robber/BagHolder").hasBag(), Is.False);
        Assert.That(Get<SpriteRenderer>("Robber/BodySprite").color.a, Is.EqualTo(1));

        // Destroy plays the destroy clip and changes the guard's velocity, and about a second
        // later the Guard object is gone.
        Vector2 velocity = guardBody.velocity;
        guard.Destroy();
        Assert.That(guard.GetComponent<AudioSource>().clip, Is.SameAs(guard.onDestroyClip));
        Assert.That(guardBody.velocity, Is.Not.EqualTo(velocity));
        Engine.Run(1.05f);
        Assert.That(Engine.Find("Guard"), Is.Null);
    }

    [Test]
    public void LevelDressingCastsShadowsPulsesTheLightAndShakesTheCamera()
    {
        // NewGame(0) samples the light from the level's very first frame.
        NewGame(0);
        var light = Get<Light>("Light");
        float full = light.intensity;
        // Samples the intensity over 110 frames. The lowest sample must be full intensity times
        // minIntensityPercentage and the highest full intensity, each within 0.01.
        var intensities = Enumerable.Range(0, 110).Select(_ =>
        {
            Engine.Frame();
            return light.intensity;
        }).ToList();
        Assert.That(intensities.Min(), Is.EqualTo(full * Get<LightPulse>("Light").minIntensityPercentage).Within(0.01));
        Assert.That(intensities.Max(), Is.EqualTo(full).Within(0.01));

        // The blockers built under ShadowcasterParent sit at these two centres at z -1, in any
        // order. Each one casts shadows only and is not drawn itself.
        Transform[] blockers = Children<Transform>("ShadowcasterParent");
        Assert.That(blockers.Select(b => b.position), Is.EquivalentTo(new[] { new Vector3(-0.5f, 0.5f, -1), new Vector3(1.5f, 1.5f, -1) }));
        Assert.That(blockers.Select(b => b.GetComponent<Renderer>()), Has.All.Matches<Renderer>(r => r.enabled && r.shadowCastingMode == ShadowCastingMode.ShadowsOnly));

        Transform camera = Engine.Find("Main Camera").transform;
        Vector3 origin = camera.position;
        // One frame after Shake the camera is offset, and 0.2 s later it is back at its origin.
        camera.GetComponent<CamShake>().Shake();
        Engine.Frame();
        Assert.That(camera.position, Is.Not.EqualTo(origin));
        Engine.Run(0.2f);
        Assert.That(camera.position, Is.EqualTo(origin));
    }

    [Test]
    public void AnOpaqueShadowCasterCastsShadowsAndShows()
    {
        Load("TitleScreen");
        Click("NewGameButton");
        Engine.Frame();
        // The blocker prefab is set to not transparent one frame after New Game is clicked. After
        // the 0.1 s wait, every blocker under ShadowcasterParent both casts shadows and is drawn.
        Get<GridColliderAutoPopulator>("Grid/Tilemap").SquareShadowBlockerPrefab.GetComponent<ShadowCaster>().transparent = false;

        Engine.Run(0.1f);

        Assert.That(Children<Renderer>("ShadowcasterParent").Select(r => r.shadowCastingMode), Is.All.EqualTo(ShadowCastingMode.On));
    }
}
