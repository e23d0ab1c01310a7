// One test a job of shared/JOBS.md, then the rules the jobs rest on: each builds the example's
// level and drives it with input lines and frames, as the start does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public class JobTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test. It resets the
    /// statics that tests change: the saved prefs, the time scale a pause sets to 0, the Android
    /// platform of the touch test and the timer mode. Tests share this state, which is why the
    /// assembly attribute turns off parallel runs.
    /// </summary>
    public JobTests() {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Application.platform = RuntimePlatform.WindowsPlayer;
        Example.timerMode = false;
    }

    static T Get<T>( string name ) where T : Component { return GameObject.Find( name ).GetComponent<T>(); }
    static Player player { get { return Get<Player>( "Player" ); } }
    static ScoreController score { get { return Get<ScoreController>( "Player" ); } }
    /// <summary>
    /// Counts only active objects. Pooled objects are deactivated by Despawn rather than destroyed,
    /// so a shot or enemy back in its pool drops out of this count.
    /// </summary>
    static List<GameObject> Active( string name ) { return Engine.objects.Where( o => o.name == name && o.activeInHierarchy ).ToList(); }
    /// <summary>
    /// The speed is the square root of sqrMagnitude, which gives the velocity's length.
    /// </summary>
    static float Speed( GameObject o ) { return System.MathF.Sqrt( o.GetComponent<Rigidbody>().velocity.sqrMagnitude ); }

    /// <summary>
    /// Writes Speed and Lives to the prefs before loading level 3, the level every game test plays.
    /// Values left at 0 are saved as 0 too; for example, the timer test expects 0 lives.
    /// </summary>
    static void Start( float speed = 0, float lives = 0 ) {
        PlayerPrefs.SetFloat( "Speed", speed );
        PlayerPrefs.SetFloat( "Lives", lives );
        Example.Load( 3 );
    }

    /// <summary>
    /// The expected z of 20 after 50 frames at speed 20 matches 0.02 s a frame. Full sideways and
    /// upward input is expected to move the player about half that distance on both x and y, bank
    /// the ship 40 to 50 degrees and the camera 25 to 30. With yInvert set, the same Vertical=1
    /// must move the player down.
    /// </summary>
    [Fact]
    public void FliesAndSteersWithKeys() {
        Start( speed: 20 );
        Example.Run( "50 Horizontal=1 Vertical=1" );
        Vector3 pos = player.transform.position;
        Assert.InRange( pos.z, 19.5f, 20.5f );
        Assert.InRange( pos.x, 9.5f, 10.1f );
        Assert.InRange( pos.y, 9.5f, 10.1f );
        Assert.InRange( player.ship.eulerAngles.z, 40, 50 );
        Assert.InRange( player.gameCamera.eulerAngles.z, 25, 30 );
        player.yInvert = true;
        Example.Run( "10 Vertical=1" );
        Assert.True( player.transform.position.y < pos.y - 1 );
    }

    [Fact]
    public void TouchSteersFiresAndSwipesUp() {
        Application.platform = RuntimePlatform.Android;
        Start();
        Example.Run( "1 touch=0,Began,100,300" );
        Example.Run( "25 touch=0,Moved,300,300" );
        Assert.InRange( player.transform.position.x, 4.5f, 5.1f );
        Example.Run( "1 touch=1,Began,800,300" );
        Example.Run( "5 touch=1,Stationary,800,300" );
        Assert.Equal( 2, Active( "PlayerShot" ).Count );
        Example.Run( "1 touch=1,Ended,800,450" );
        Example.Run( "15" );
        Assert.True( player.rotate );
    }

    [Fact]
    public void FiresPairsWhileHeldAndOnPress() {
        Start();
        Example.Run( "1 Fire" );
        List<GameObject> shots = Active( "PlayerShot" );
        Assert.Equal( new[] { -0.6f, -0.6f, 0.6f, 0.6f }, shots.Select( s => (float)System.Math.Round( s.transform.position.x, 2 ) ).OrderBy( x => x ) );
        Assert.All( shots, s => Assert.Equal( 400, s.GetComponent<Rigidbody>().velocity.z, 1 ) );
        Example.Run( "15" );
        Assert.Empty( Active( "PlayerShot" ) );
        Assert.Equal( 4, Active( "ShotImpact" ).Count );
        Example.Run( "11 Fire" );
        Assert.Equal( 4, Active( "PlayerShot" ).Count );
        Example.Run( "1 Fire" );
        Assert.Equal( 6, Active( "PlayerShot" ).Count );
        Example.Run( "30" );
        Assert.Empty( Active( "PlayerShot" ) );
    }

    [Fact]
    public void UTurnsAndBackWithCooldown() {
        Start( speed: 20 );
        Example.Run( "1 UTurn" );
        Example.Run( "11" );
        Assert.True( player.rotate );
        Assert.Equal( -20, player.speedVel );
        Assert.Equal( -10, player.realVel );
        Assert.Equal( 10, player.gameCamera.localPosition.z );
        float z = player.transform.position.z;
        Example.Run( "5 UTurn" );
        Example.Run( "10" );
        Assert.True( player.rotate );
        Assert.True( player.transform.position.z < z );
        Example.Run( "1 UTurn" );
        Example.Run( "10" );
        Assert.False( player.rotate );
        Assert.Equal( 20, player.speedVel );
    }

    [Fact]
    public void PausesAndResumes() {
        Start( speed: 20 );
        Example.Run( "10" );
        Example.Run( "1 Pause" );
        PauseMenu menu = Get<PauseMenu>( "PauseMenu" );
        Assert.True( menu.enabled && player.paused );
        Assert.Equal( 0, Time.timeScale );
        Vector3 pos = player.transform.position;
        float spin = Get<Transform>( "Rotate" ).eulerAngles.z;
        Example.Run( "20 Horizontal=1" );
        Assert.Equal( pos, player.transform.position );
        Assert.Equal( spin, Get<Transform>( "Rotate" ).eulerAngles.z );
        Assert.True( menu.enabled );
        Example.Run( "1 Pause" );
        Assert.False( menu.enabled || player.paused );
        Assert.Equal( 1, Time.timeScale );
        Example.Run( "5" );
        Assert.True( player.transform.position.z > pos.z );
    }

    [Fact]
    public void HitCostsALifeRespawnsAndEndsTheGame() {
        Start( speed: 20, lives: 2 );
        Example.Run( "1" );
        score.Score( 150 );
        score.Chain( 1 );
        Example.Run( "70" );
        Assert.Equal( 1, score.lives );
        Assert.Equal( 0, score.chain );
        Assert.Equal( 1, score.multiplier );
        Assert.False( player.shipMesh.renderer.enabled );
        Assert.Single( Active( "PlayerExplosion" ) );
        Example.Run( "50" );
        Assert.True( player.shipMesh.renderer.enabled && player.collider.enabled );
        Assert.InRange( player.transform.position.z, 0, 5 );
        Assert.Equal( 3, Example.level );
        Example.Run( "120" );
        Assert.Equal( 8, Example.level );
        Assert.Equal( 150, PlayerPrefs.GetFloat( "hiScore" ) );
    }

    [Fact]
    public void HitInTimerModeCostsTimeAndEndsTheGameAtZero() {
        Example.timerMode = true;
        Start( speed: 20 );
        Example.Run( "70" );
        Assert.InRange( score.timer, 48.5f, 48.8f );
        Assert.Equal( 0, score.lives );
        Example.Run( "50" );
        Assert.Equal( 3, Example.level );
        score.timer = 5;
        Example.Run( "70" );
        Assert.Equal( 0, score.timer );
        Assert.False( score.timerRunning );
        Example.Run( "60" );
        Assert.Equal( 8, Example.level );
    }

    [Fact]
    public void EnemyIsHitDestroyedAndPaysWithTheMultiplier() {
        Start();
        Example.Run( "1 Fire" );
        Example.Run( "15" );
        GameObject enemy = GameObject.Find( "EnemyShooter" );
        Example.Run( "50 Horizontal=-1 Vertical=1" );
        Assert.Single( Active( "EnemyShot" ) );
        Example.Run( "1 Fire" );
        Example.Run( "15" );
        Assert.Equal( 4, Active( "HitParticle" ).Count );
        // A destroyed object compares as false, so this checks that the enemy was destroyed rather
        // than pooled.
        Assert.False( enemy );
        Assert.Equal( 100 + 500 * 1.1f, score.score, 2 );
        Assert.Equal( 0.6f, score.chain, 4 );
        Assert.Equal( 1.6f, score.multiplier, 4 );
        Assert.Equal( 2, Active( "Explosion" ).Count );
        Assert.Equal( 2, Active( "ExplosionSound" ).Count );
        Assert.Empty( Active( "EnemyShot" ) );
    }

    [Fact]
    public void InvincibleEnemyLivesAndPooledEnemyIsDespawned() {
        Start();
        EnemyBase enemy = Get<EnemyBase>( "EnemyShooter" );
        enemy.invincible = true;
        Example.Run( "50 Horizontal=-1 Vertical=1" );
        Example.Run( "1 Fire" );
        Example.Run( "15" );
        Assert.Equal( -1, enemy.life );
        Assert.True( enemy.gameObject.activeInHierarchy );
        Assert.Equal( 0, score.score );
        enemy.invincible = false;
        enemy.pooled = true;
        Example.Run( "1 Fire" );
        Example.Run( "15" );
        Assert.True( enemy && !enemy.gameObject.activeInHierarchy );
        Assert.Equal( 500, score.score );
        // The despawned enemy, as a prefab: its pooled copy is killed before its first shot, then
        // spawned again from the pool and killed again.
        System.IO.TextWriter stderr = System.Console.Error;
        // Debug.Log writes to Console.Error in Services.cs, so capturing the error stream catches
        // exceptions that the spawned copies log.
        System.IO.StringWriter errors = new System.IO.StringWriter();
        System.Console.SetError( errors );
        enemy.life = 1;
        // Setting life to 1 lets a single hit kill each copy.
        enemy.gameObject.GetComponent<EnemyShooter>().cachedShoot = null;
        for ( int i = 0; i < 2; i++ ) {
            Transform copy = PoolManager.Pools["Enemy"].Spawn( enemy.transform, enemy.transform.position, enemy.transform.rotation );
            Example.Run( "1 Fire" );
            Example.Run( "15" );
            Assert.False( copy.gameObject.activeInHierarchy );
        }
        System.Console.SetError( stderr );
        // Each kill raises the multiplier by 0.5, so the three kills pay 500 at 1, 1.5 and 2.
        Assert.Equal( 500 + 500 * 1.5f + 500 * 2, score.score );
        Assert.DoesNotContain( "Exception", errors.ToString() );
    }

    [Fact]
    public void EnemyShooterTurnsToThePlayerAndFires() {
        Start();
        Transform enemy = Get<Transform>( "EnemyShooter" );
        Example.Run( "50" );
        Assert.Empty( Active( "EnemyShot" ) );
        Example.Run( "1" );
        Assert.Single( Active( "EnemyShot" ) );
        Vector3 toPlayer = (player.transform.position - enemy.position).normalized;
        Assert.True( Vector3.Distance( enemy.forward, toPlayer ) < 0.01f );
        Example.Run( "100" );
        Assert.Equal( 2, Active( "EnemyShot" ).Count );
    }

    [Fact]
    public void EnemyShooterFiresOnlyInRange() {
        Start();
        EnemyShooter shooter = Get<EnemyShooter>( "EnemyShooter" );
        shooter.checkDistance = true;
        shooter.distance = 50;
        Example.Run( "100" );
        Assert.Empty( Active( "EnemyShot" ) );
        shooter.distance = 120;
        Example.Run( "1" );
        Assert.Single( Active( "EnemyShot" ) );
        shooter.distance = 50;
        Example.Run( "100" );
        Assert.Single( Active( "EnemyShot" ) );
        Start();
        shooter = Get<EnemyShooter>( "EnemyShooter" );
        shooter.checkDistance = true;
        shooter.distance = 120;
        Example.Run( "60" );
        Assert.Single( Active( "EnemyShot" ) );
    }

    [Fact]
    public void VolleyShooterFiresMissilesInItsArea() {
        Start( lives: 3 );
        Transform enemy = Get<Transform>( "EnemyHoming" );
        Example.Run( "101" );
        List<GameObject> missiles = Active( "Missile" );
        Assert.Equal( 3, missiles.Count );
        Assert.All( missiles, m => Assert.True( Vector3.Distance( m.transform.position, enemy.position ) < 4.3f ) );
        Assert.Equal( 3, Active( "ShootParticle" ).Count );
        Example.Run( "200" );
        Assert.Equal( 6, Active( "Missile" ).Count );
        Start( lives: 3 );
        EnemyShooterHoming homing = Get<EnemyShooterHoming>( "EnemyHoming" );
        homing.checkDistance = true;
        homing.distance = 200;
        Example.Run( "101" );
        Assert.Equal( 3, Active( "Missile" ).Count );
    }

    [Fact]
    public void EnemyShotFliesWithTrailAndExplodes() {
        Start( lives: 3 );
        Example.Run( "51" );
        GameObject shot = Active( "EnemyShot" ).Single();
        Assert.Equal( 30, Speed( shot ), 2 );
        Assert.Equal( shot.transform.position, Active( "Trail" ).Single().transform.position );
        Example.Run( "50 Vertical=-1" );
        Example.Run( "200" );
        Assert.True( shot && !shot.activeInHierarchy );
        Assert.Empty( Active( "Impact" ) );
        Example.Run( "25" );
        Assert.Single( Active( "Impact" ) );
        Assert.Equal( 2, score.lives );
    }

    [Fact]
    public void MissileAimsThrustsKeepsItsLimitAndExplodes() {
        Start( lives: 5 );
        Example.Run( "101" );
        List<GameObject> missiles = Active( "Missile" );
        Assert.All( missiles, m => Assert.Equal( 5, Speed( m ), 2 ) );
        Example.Run( "60 Horizontal=1" );
        foreach ( GameObject m in missiles ) {
            Vector3 toPlayer = (player.transform.position - m.transform.position).normalized;
            Assert.True( Vector3.Distance( m.transform.forward, toPlayer ) < 0.01f );
        }
        for ( int i = 0; i < 150; i++ ) {
            Example.Run( "1" );
            Assert.All( missiles, m => Assert.True( Speed( m ) <= m.GetComponent<Follower>().maxVelocity + 0.001f ) );
        }
        Assert.All( missiles, m => Assert.True( Speed( m ) > 10 ) );
        Example.Run( "170" );
        Assert.All( missiles, m => Assert.False( m.activeInHierarchy ) );
        Assert.True( Active( "Impact" ).Count >= 3 );
    }

    [Fact]
    public void TrailFollowsThenReturnsToThePool() {
        Start();
        Example.Run( "60" );
        GameObject trail = Active( "Trail" ).Single();
        GameObject shot = Active( "EnemyShot" ).Single();
        Assert.Equal( shot.transform.position, trail.transform.position );
        Example.Run( "167" );
        Assert.False( shot.activeInHierarchy );
        Assert.True( trail.activeInHierarchy );
        Assert.False( trail.GetComponent<SciaProiettili>().follow );
        Example.Run( "20" );
        Assert.False( trail.activeInHierarchy );
    }

    [Fact]
    public void CubeIsDestroyedOnce() {
        Start();
        Example.Run( "1 Fire" );
        Example.Run( "5" );
        Assert.Single( Active( "Cube" ) );
        Assert.Equal( 100, score.score );
        Assert.Equal( 0.1f, score.chain, 4 );
        Assert.Equal( 1, score.cubes );
        Assert.Equal( 1, Get<CubeCounter>( "CubeCounter" ).cubes );
        Assert.Single( Active( "Explosion" ) );
        Assert.Single( Active( "ExplosionSound" ) );
    }

    class Receiver : MonoBehaviour {
        public int count;
        public void ChangeDir() { count++; }
    }

    [Fact]
    public void TriggerSendsChangeDir() {
        Engine.Clear();
        GameObject trigger = new GameObject( "Trigger" );
        trigger.AddComponent<Collider>().isTrigger = true;
        trigger.AddComponent<ChangeDir>();
        GameObject mover = new GameObject( "Mover" );
        mover.transform.position = new Vector3( 0, 0, -5 );
        mover.AddComponent<Collider>();
        mover.AddComponent<Rigidbody>().velocity = new Vector3( 0, 0, 10 );
        Receiver receiver = mover.AddComponent<Receiver>();
        Example.Run( "100" );
        Assert.Equal( 1, receiver.count );
    }

    [Fact]
    public void RestartRaisesSpeedAndLoadsTheGame() {
        PlayerPrefs.SetFloat( "Speed", 20 );
        Example.Load( 8 );
        Example.Run( "1" );
        Assert.Equal( 70, PlayerPrefs.GetFloat( "Speed" ) );
        Assert.Equal( 8, Example.level );
        Example.Run( "1 Fire" );
        Assert.Equal( 3, Example.level );
        Example.Run( "10" );
        Assert.Equal( 70 * 0.2f, player.transform.position.z, 1 );
    }

    [Fact]
    public void DecorationsSpin() {
        Start();
        Example.Run( "50" );
        Assert.Equal( 90, Get<Transform>( "Rotate" ).eulerAngles.z, 0 );
        Assert.Equal( 315, Get<Transform>( "Rotate1" ).eulerAngles.y, 0 );
    }
}
