// Stand-in for the Unity engine's math types, which are not here: the members the scripts call,
// with the work handed to System.Numerics. Angles are in degrees, rotations in the engine's
// order (z, then x, then y).
using System;
using N = System.Numerics;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;
        public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up { get { return new Vector3( 0, 1, 0 ); } }
        public static Vector3 forward { get { return new Vector3( 0, 0, 1 ); } }
        public float sqrMagnitude { get { return ((N.Vector3)this).LengthSquared(); } }
        /// <summary>
        /// A zero vector gives NaN components here; Unity's normalized gives a zero vector.
        /// </summary>
        public Vector3 normalized { get { return N.Vector3.Normalize( this ); } }

        public static float Distance( Vector3 a, Vector3 b ) { return N.Vector3.Distance( a, b ); }
        public static Vector3 operator +( Vector3 a, Vector3 b ) { return N.Vector3.Add( a, b ); }
        public static Vector3 operator -( Vector3 a, Vector3 b ) { return N.Vector3.Subtract( a, b ); }
        public static Vector3 operator *( Vector3 a, float d ) { return N.Vector3.Multiply( a, d ); }
        public static implicit operator N.Vector3( Vector3 v ) { return new N.Vector3( v.x, v.y, v.z ); }
        public static implicit operator Vector3( N.Vector3 v ) { return new Vector3( v.X, v.Y, v.Z ); }
        public static implicit operator Vector3( Vector2 v ) { return new Vector3( v.x, v.y, 0 ); }
        public override string ToString() { return string.Format( "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z ); }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2( float x, float y ) { this.x = x; this.y = y; }

        public float sqrMagnitude { get { return x * x + y * y; } }
        public void Normalize() {
            // A zero vector gives NaN here too, where Unity leaves a zero vector.
            N.Vector2 n = N.Vector2.Normalize( new N.Vector2( x, y ) );
            x = n.X;
            y = n.Y;
        }
        public static Vector2 operator -( Vector2 a, Vector2 b ) { return new Vector2( a.x - b.x, a.y - b.y ); }
    }

    public struct Quaternion {
        N.Quaternion q;
        Quaternion( N.Quaternion q ) { this.q = q; }

        public static Quaternion identity { get { return new Quaternion( N.Quaternion.Identity ); } }

        public static Quaternion Euler( Vector3 euler ) {
            return new Quaternion( N.Quaternion.CreateFromYawPitchRoll( euler.y * Mathf.Deg2Rad, euler.x * Mathf.Deg2Rad, euler.z * Mathf.Deg2Rad ) );
        }

        public static Quaternion FromToRotation( Vector3 fromDirection, Vector3 toDirection ) {
            N.Vector3 a = N.Vector3.Normalize( fromDirection ), b = N.Vector3.Normalize( toDirection );
            return new Quaternion( N.Quaternion.Normalize( new N.Quaternion( N.Vector3.Cross( a, b ), 1 + N.Vector3.Dot( a, b ) ) ) );
        }

        public static Quaternion Inverse( Quaternion rotation ) { return new Quaternion( N.Quaternion.Inverse( rotation.q ) ); }
        public static Quaternion operator *( Quaternion a, Quaternion b ) { return new Quaternion( a.q * b.q ); }
        public static Vector3 operator *( Quaternion rotation, Vector3 point ) { return N.Vector3.Transform( point, rotation.q ); }

        // Read back from the turned axes; each angle in 0..360.
        public Vector3 eulerAngles {
            get {
                Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * new Vector3( 1, 0, 0 );
                float x = MathF.Asin( Math.Clamp( -f.y, -1, 1 ) );
                float y = MathF.Abs( f.y ) < 0.9999f ? MathF.Atan2( f.x, f.z ) : MathF.Atan2( -r.z, r.x );
                float z = MathF.Abs( f.y ) < 0.9999f ? MathF.Atan2( r.y, u.y ) : 0;
                return new Vector3( Mathf.Repeat( x * Mathf.Rad2Deg, 360 ), Mathf.Repeat( y * Mathf.Rad2Deg, 360 ), Mathf.Repeat( z * Mathf.Rad2Deg, 360 ) );
            }
        }
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect( float x, float y, float width, float height ) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains( Vector2 point ) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
    }

    public static class Mathf {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Abs( float f ) { return MathF.Abs( f ); }
        public static float Sign( float f ) { return f >= 0 ? 1 : -1; }
        public static float Repeat( float t, float length ) { return t - MathF.Floor( t / length ) * length; }

        // Moves from a towards b by the fraction t (0..1) of the shorter way round.
        public static float LerpAngle( float a, float b, float t ) {
            float delta = Repeat( b - a, 360 );
            if(delta > 180) delta -= 360;
            return a + delta * Math.Clamp( t, 0, 1 );
        }
    }

    public static class Random {
        static System.Random random = new System.Random();
        /// <summary>
        /// Unity's float Range includes max; this one draws from NextDouble, which stays below 1.
        /// </summary>
        public static float Range( float min, float max ) { return min + (float)random.NextDouble() * (max - min); }
    }
}
