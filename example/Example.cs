// The start: does the engine's part for the game's scripts on the stand-in engine in stubs/. It
// builds level 3 (the game) or level 8 (the restart screen) in code, runs the frames and feeds
// the input read from standard input, one line a step:
//   FRAMES [Axis=value ...] [Button ...] [touch=id,Phase,x,y ...]
// Arguments: "touch" plays on Android (touch controls), "timer" plays against the timer.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Example {
    /// <summary>
    /// Layer numbers that Build gives to the player, its shots, the enemies and their shots, and
    /// pairs off in IgnoreLayerCollision; cubes stay on layer 0.
    /// </summary>
    const int PlayerShots = 8, PlayerLayer = 9, EnemyShots = 10, Enemies = 11;
    /// <summary>
    /// Set once by Main and read by Build on every load, so a restart keeps the same mode.
    /// </summary>
    public static bool timerMode;
    /// <summary>
    /// The number last passed to Load, which Status prints.
    /// </summary>
    public static int level;

    public static void Main( string[] args ) {
        // Vector3.ToString in Status formats with the current culture, so the invariant culture
        // keeps dots as decimal points there too.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if(args.Contains( "touch" )) Application.platform = RuntimePlatform.Android;
        timerMode = args.Contains( "timer" );
        Load( 3 );
        string line;
        while ( (line = Console.ReadLine()) != null ) {
            // A blank line runs no frames and prints nothing; without this, int.Parse in Run would
            // throw on it.
            if(line.Trim() == "") continue;
            Run( line );
            Console.WriteLine( Status() );
        }
    }

    // Holds the line's axes, buttons and touches for its number of frames.
    public static void Run( string line ) {
        // parts[0] is the frame count; RemoveEmptyEntries lets runs of spaces separate the parts.
        string[] parts = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
        // Nothing carries over from the last line: a button or touch that is not named again is
        // released.
        Input.axes.Clear();
        Input.buttons.Clear();
        Input.touches.Clear();
        foreach ( string part in parts.Skip( 1 ) ) {
            string[] kv = part.Split( '=' );
            if(kv[0] == "touch") {
                string[] t = kv[1].Split( ',' );
                // For example touch=0,Began,120,300 adds finger 0 in phase Began at (120, 300); a
                // phase name not in TouchPhase makes Enum.Parse throw.
                Input.touches.Add( new Touch { fingerId = int.Parse( t[0] ), phase = Enum.Parse<TouchPhase>( t[1] ), position = new Vector2( Float( t[2] ), Float( t[3] ) ) } );
            } else if(kv.Length == 2) Input.axes[kv[0]] = Float( kv[1] );
            else Input.buttons.Add( part );
        }
        // The same input stays held for every one of these frames; a count that is not a number
        // throws here.
        for ( int i = 0; i < int.Parse( parts[0] ); i++ ) {
            Engine.Frame();
            // A load asked for during the frame happens right after it, so the rest of this line's
            // frames, still with the same input, run in the new level.
            if(Application.levelToLoad >= 0) {
                Console.WriteLine( "LoadLevel " + Application.levelToLoad );
                Load( Application.levelToLoad );
            }
        }
    }

    public static string Status() {
        string s = string.Format( CultureInfo.InvariantCulture, "t={0:0.00} level={1}", Time.time, level );
        GameObject player = GameObject.Find( "Player" );
        // The implicit bool is false for null and for a destroyed object, and Find skips inactive
        // ones, so the player part is left out on level 8 and once the Player is gone.
        if(player) {
            Player p = (Player)player.GetComponent( "Player" );
            ScoreController sc = (ScoreController)player.GetComponent( "ScoreController" );
            // Build makes CubeCounter in the same level as the Player.
            CubeCounter counter = (CubeCounter)GameObject.Find( "CubeCounter" ).GetComponent( "CubeCounter" );
            // timer prints timerShown, the value ScoreController last copied, not the running
            // timer; facing reads back when the Player's rotate flag is set.
            s += string.Format( CultureInfo.InvariantCulture, " pos={0} facing={1} lives={2} score={3} chain={4} multiplier={5} timer={6:0.00} cubes={7} left={8} paused={9}",
                p.transform.position, p.rotate ? "back" : "forward", sc.lives, sc.score, sc.chain, sc.multiplier, sc.timerShown, sc.cubes, counter.cubes, p.paused );
        }
        // Counts active objects by name in the order each name first appears, e.g. " Cube=2" while
        // both cubes stand; inactive objects, such as the prefabs, are not counted.
        return s + " |" + string.Concat( Engine.objects.Where( o => o.activeInHierarchy ).GroupBy( o => o.name ).Select( g => " " + g.Key + "=" + g.Count() ) );
    }

    // Clears the scene and builds the level.
    public static void Load( int n ) {
        // Removes every object, prefabs included, so Build makes them all anew on each load.
        Engine.Clear();
        // Reset first, so the check in Run does not load the level again after the next frame.
        Application.levelToLoad = -1;
        level = n;
        // Only 8 is special: any other number builds the game level, so Load(5) gives the same
        // scene as Load(3).
        if(n == 8) New( "Restart" ).AddComponent<RestartScript>();
        else Build();
    }

    static void Build() {
        // Physics keeps these pairs across Engine.Clear, so repeating them on each load adds
        // nothing new; player shots still hit cubes and enemies, and enemy shots hit the player
        // and cubes.
        Physics.IgnoreLayerCollision( PlayerShots, PlayerShots );
        Physics.IgnoreLayerCollision( PlayerShots, PlayerLayer );
        Physics.IgnoreLayerCollision( EnemyShots, EnemyShots );
        Physics.IgnoreLayerCollision( EnemyShots, Enemies );
        Physics.IgnoreLayerCollision( PlayerShots, EnemyShots );
        // Matches the two cubes that the loop below makes.
        New( "CubeCounter" ).AddComponent<CubeCounter>().cubes = 2;
        // One explosion prefab is shared by all cubes and enemies, and one impact prefab by the
        // enemy shots and missiles.
        ParticleSystem explosion = Particle( "Explosion" ), impact = Particle( "Impact" );
        Transform explosionSound = Sound( "ExplosionSound" );

        GameObject player = Solid( "Player", new Vector3( 0, 0, 0 ), 1, PlayerLayer );
        player.AddComponent<Rigidbody>();
        player.AddComponent<Animation>();
        ScoreController score = player.AddComponent<ScoreController>();
        // Any nonzero isTimer starts ScoreController's countdown from the 60 set next.
        score.isTimer = timerMode ? 1 : 0;
        score.timer = 60;
        score.timerStepsDown = 10;
        Player p = player.AddComponent<Player>();
        p.linktoScoreController = score;
        // Made after the Player, so that it reads a Pause press after the Player has.
        p.linktoPauseMenu = New( "PauseMenu" ).AddComponent<PauseMenu>();
        // Engine.Frame calls Start and Update only on enabled behaviours, so neither runs until
        // the Player enables the menu.
        p.linktoPauseMenu.enabled = false;
        p.shootSound = player.AddComponent<AudioSource>();
        p.ship = New( "Ship", parent: player.transform ).transform;
        // The ship model is turned 180 degrees about y, facing back along the Player's z axis.
        p.ship.localEulerAngles = new Vector3( 0, 180, 0 );
        p.shipMesh = New( "ShipMesh", parent: p.ship ).transform;
        p.shipMesh.gameObject.AddComponent<Renderer>();
        // Camera and speed particles are children at these local offsets, so they move with the
        // Player.
        p.gameCamera = New( "Camera", new Vector3( 0, 2.35f, -10 ), player.transform ).transform;
        p.playerSpeedParticles = New( "SpeedParticles", new Vector3( 0, 0, 50 ), player.transform ).transform;
        p.vel = 10;
        p.canFire = p.singleFire = true;
        p.minSwipeDistX = p.minSwipeDistY = 50;
        p.maxSwipeTime = p.minHoldTimeRight = 0.5f;
        p.playerExplosion = Particle( "PlayerExplosion" );
        p.explosionSound = explosionSound;
        GameObject shot = Prefab( Solid( "PlayerShot", new Vector3( 0, 0, 0 ), 2, PlayerShots ) );
        shot.tag = "PlayerShot";
        shot.AddComponent<Rigidbody>();
        PlayerShot playerShot = shot.AddComponent<PlayerShot>();
        playerShot.shotTimer = 0.5f;
        playerShot.impact = Particle( "ShotImpact" );
        p.shot = shot.transform;

        for ( int i = 0; i < 2; i++ ) {
            // i = 0 puts a cube at (0, 0, 30) and i = 1 at (-8, 0, 30), both on layer 0 and
            // without a Rigidbody, so Physics.Step never moves them.
            DestructableCube cube = Solid( "Cube", new Vector3( -8 * i, 0, 30 ), 3, 0 ).AddComponent<DestructableCube>();
            cube.score = 100;
            cube.multi = 0.1f;
            cube.explosion = explosion;
            cube.explosionSound = explosionSound;
        }

        Transform trail = Prefab( New( "Trail" ) ).transform;
        trail.gameObject.AddComponent<SciaProiettili>().timeOut = 0.5f;

        EnemyBase shooterBase = Enemy( "EnemyShooter", new Vector3( -10, 10, 100 ), explosion, explosionSound );
        EnemyShooter shooter = shooterBase.gameObject.AddComponent<EnemyShooter>();
        shooter.linkToEnemyScript = shooterBase;
        shooter.startfire = 1;
        shooter.firerate = 2;
        shooter.cacheShoot = shooter.sendMessageShoot = shooter.destroyedMessage = true;
        GameObject enemyShot = Prefab( Solid( "EnemyShot", new Vector3( 0, 0, 0 ), 0.5f, EnemyShots ) );
        enemyShot.AddComponent<Rigidbody>();
        EnemyShot es = enemyShot.AddComponent<EnemyShot>();
        es.speed = 30;
        es.shotTimer = 5;
        es.impact = impact;
        es.scia = trail;
        shooter.enemymissileprefab = enemyShot.transform;

        EnemyBase homingBase = Enemy( "EnemyHoming", new Vector3( 20, 10, 150 ), explosion, explosionSound );
        EnemyShooterHoming homing = homingBase.gameObject.AddComponent<EnemyShooterHoming>();
        homing.linkToEnemyScript = homingBase;
        homing.startfire = 2;
        homing.firerate = 4;
        homing.numberOfMissile = 3;
        homing.area = new Vector3( 3, 3, 0 );
        homing.shootParticle = Particle( "ShootParticle" );
        GameObject missile = Prefab( Solid( "Missile", new Vector3( 0, 0, 0 ), 0.5f, EnemyShots ) );
        missile.AddComponent<Rigidbody>();
        // Physics.Step turns this force by the missile's rotation and adds it to its velocity each
        // frame: 20 units per second squared along its own forward axis.
        missile.AddComponent<ConstantForce>().relativeForce = new Vector3( 0, 0, 20 );
        Follower f = missile.AddComponent<Follower>();
        f.maxVelocityDown = 15;
        f.maxVelocityUp = 20;
        f.initialVelocity = 5;
        f.killTimerMin = 5;
        f.killTimerMax = 7;
        f.aimOnce = f.aimFollow = true;
        f.followTimerMin = 0.5f;
        f.followTimerMax = 1;
        f.impact = impact;
        f.scia = trail;
        homing.enemymissileprefab = missile.transform;

        New( "Rotate" ).AddComponent<Rotate>().velocity = 90;
        Rotate1 rotate1 = New( "Rotate1" ).AddComponent<Rotate1>();
        rotate1.velocity = 45;
        rotate1.right = true;
    }

    /// <summary>
    /// Each call makes a new HitParticle prefab, while the explosion and sound passed in are
    /// shared.
    /// </summary>
    static EnemyBase Enemy( string name, Vector3 position, ParticleSystem explosion, Transform explosionSound ) {
        EnemyBase e = Solid( name, position, 3, Enemies ).AddComponent<EnemyBase>();
        e.life = 1;
        e.score = 500;
        e.multi = 0.5f;
        e.explosion = explosion;
        e.explosionSound = explosionSound;
        e.hitParticle = Particle( "HitParticle" );
        return e;
    }

    /// <summary>
    /// position is local to parent; with no parent it is the world position.
    /// </summary>
    static GameObject New( string name, Vector3 position = new Vector3(), Transform parent = null ) {
        GameObject o = new GameObject( name );
        o.transform.parent = parent;
        o.transform.localPosition = position;
        return o;
    }

    // A sphere collider of that radius, on the layer.
    static GameObject Solid( string name, Vector3 position, float radius, int layer ) {
        GameObject o = New( name, position );
        o.AddComponent<Collider>().radius = radius;
        o.layer = layer;
        return o;
    }

    // A prefab stays inactive; the pools spawn copies of it.
    static GameObject Prefab( GameObject o ) {
        o.SetActive( false );
        return o;
    }

    /// <summary>
    /// Returns the particle component of a new inactive object, not the object.
    /// </summary>
    static ParticleSystem Particle( string name ) { return Prefab( New( name ) ).AddComponent<ParticleSystem>(); }

    static Transform Sound( string name ) {
        GameObject o = Prefab( New( name ) );
        o.AddComponent<AudioSource>();
        return o.transform;
    }

    static float Float( string s ) { return float.Parse( s, CultureInfo.InvariantCulture ); }
}
