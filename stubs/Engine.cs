// Stand-in for the Unity engine's player loop and physics, which are not here: the host (the
// example or a test) builds the objects and calls Engine.Frame for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invoke> invokes = new List<Invoke>();
        internal static double now;
        internal static int frame;
        static Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();

        internal class Invoke {
            internal MonoBehaviour owner;
            internal string method;
            internal double next;
            internal float rate;
        }

        // One frame of 0.02 s times Time.timeScale.
        public static void Frame() {
            // Every frame lasts exactly 0.02 s times the time scale here, where Unity measures the
            // real frame time.
            Time.deltaTime = 0.02f * Time.timeScale;
            now += Time.deltaTime;
            frame++;
            foreach ( MonoBehaviour b in Behaviours() ) if(!b.awoken) Wake( b );
            List<MonoBehaviour> enabled = Behaviours().Where( b => b.enabled ).ToList();
            foreach ( MonoBehaviour b in enabled ) if(!b.started && Live( b )) {
                b.started = true;
                Call( b, "Start", null );
            }
            if(Time.timeScale > 0) {
                // FixedUpdate and the physics step run once per frame here, where Unity runs them
                // on their own fixed timestep, zero or more times a frame.
                foreach ( MonoBehaviour b in enabled ) if(Live( b )) Call( b, "FixedUpdate", null );
                Physics.Step();
            }
            foreach ( MonoBehaviour b in enabled ) if(Live( b )) Call( b, "Update", null );
            foreach ( Invoke i in invokes.ToList() ) if(invokes.Contains( i ) && now + 1e-6 >= i.next) {
                i.next += i.rate;
                Call( i.owner, i.method, null );
            }
            foreach ( Coroutine c in coroutines.ToList() ) if(!c.stopped && frame >= c.resumeFrame && now + 1e-6 >= c.resumeAt) Advance( c );
            coroutines.RemoveAll( c => c.stopped );
            foreach ( MonoBehaviour b in Behaviours() ) if(b.enabled) Call( b, "LateUpdate", null );
            foreach ( Object o in destroyQueue.ToList() ) Remove( o );
            destroyQueue.Clear();
            Input.last = new HashSet<string>( Input.buttons );
        }

        // Empties the scene, for the host's loading of a level.
        public static void Clear() {
            foreach ( GameObject o in objects.ToList() ) Remove( o );
            destroyQueue.Clear();
            Physics.touching.Clear();
        }

        internal static List<MonoBehaviour> Behaviours() {
            return objects.Where( o => o.activeInHierarchy ).SelectMany( o => o.components.OfType<MonoBehaviour>() ).ToList();
        }

        static bool Live( MonoBehaviour b ) { return b.enabled && b && b.gameObject.activeInHierarchy; }

        internal static void Wake( MonoBehaviour b ) {
            b.awoken = true;
            Call( b, "Awake", null );
        }

        static void Remove( Object o ) {
            if(o is Component c && !(o is Transform)) {
                c.gameObject.components.Remove( c );
                c.destroyed = true;
                invokes.RemoveAll( i => i.owner == c );
                return;
            }
            GameObject root = o as GameObject ?? ((Component)o).gameObject;
            foreach ( GameObject g in objects.Where( g => g.transform.IsChildOf( root.transform ) ).ToList() ) {
                StopCoroutines( g );
                invokes.RemoveAll( i => i.owner.gameObject == g );
                foreach ( Component k in g.components ) k.destroyed = true;
                g.destroyed = true;
                objects.Remove( g );
            }
        }

        internal static void StopCoroutines( GameObject g ) {
            foreach ( Coroutine c in coroutines ) if(c.owner.transform.IsChildOf( g.transform )) c.stopped = true;
        }

        internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine ) {
            string type = routine.GetType().Name;
            Coroutine c = new Coroutine { owner = owner, routine = routine, name = type.Substring( 1, Math.Max( 0, type.IndexOf( '>' ) - 1 ) ) };
            coroutines.Add( c );
            Advance( c );
            return c;
        }

        // Runs the coroutine to its next yield: WaitForSeconds waits in scaled time, anything else
        // until the next frame.
        static void Advance( Coroutine c ) {
            bool more = false;
            try {
                more = c.routine.MoveNext();
            } catch ( Exception e ) {
                Console.Error.WriteLine( e );
            }
            if(!more) c.stopped = true;
            c.resumeFrame = frame + 1;
            c.resumeAt = c.routine.Current is WaitForSeconds w ? now + w.seconds : 0;
        }

        // Calls the named method, with the argument where it takes one; an IEnumerator that it
        // returns runs as a coroutine. Errors are logged, as the engine does.
        internal static bool Call( MonoBehaviour b, string name, object arg ) {
            var key = (b.GetType(), name, arg?.GetType());
            if(!methods.TryGetValue( key, out MethodInfo m ))
                methods[key] = m = b.GetType().GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic )
                    .Where( x => x.Name == name && (x.GetParameters().Length == 0 || (arg != null && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType( arg ))) )
                    .OrderByDescending( x => x.GetParameters().Length ).FirstOrDefault();
            if(m == null) return false;
            try {
                if(m.Invoke( b, m.GetParameters().Length == 1 ? new[] { arg } : null ) is IEnumerator routine) b.StartCoroutine( routine );
            } catch ( TargetInvocationException e ) {
                Console.Error.WriteLine( e.InnerException );
            }
            return true;
        }
    }

    public static class Physics {
        static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision( int layer1, int layer2, bool ignore = true ) {
            if(ignore) ignored.Add( Pair( layer1, layer2 ) );
            else ignored.Remove( Pair( layer1, layer2 ) );
        }

        static (int, int) Pair( int layer1, int layer2 ) { return (Math.Min( layer1, layer2 ), Math.Max( layer1, layer2 )); }

        // Moves the bodies, then tells the colliders that have begun to overlap.
        internal static void Step() {
            float dt = Time.deltaTime;
            foreach ( GameObject o in Engine.objects.Where( o => o.activeInHierarchy ).ToList() ) {
                Rigidbody body = o.GetComponent<Rigidbody>();
                if(body == null) continue;
                ConstantForce force = o.GetComponent<ConstantForce>();
                if(force && force.enabled) body.velocity = body.velocity + o.transform.rotation * force.relativeForce * dt;
                // No gravity and no collision response: a body moves only by its velocity and any
                // ConstantForce, while a Unity Rigidbody falls by default and is pushed out of
                // other colliders.
                o.transform.position = o.transform.position + body.velocity * dt;
            }
            List<Collider> colliders = Engine.objects.Where( o => o.activeInHierarchy ).Select( o => o.GetComponent<Collider>() ).Where( c => c && c.enabled ).ToList();
            var overlapping = new HashSet<(Collider, Collider)>();
            for ( int i = 0; i < colliders.Count; i++ )
                for ( int j = i + 1; j < colliders.Count; j++ ) {
                    Collider a = colliders[i], b = colliders[j];
                    if(!ignored.Contains( Pair( a.gameObject.layer, b.gameObject.layer ) ) && Vector3.Distance( a.transform.position, b.transform.position ) < a.radius + b.radius) overlapping.Add( (a, b) );
                }
            // Only the first frame of an overlap is reported; Unity also sends Stay and Exit
            // messages, which are never sent here.
            List<(Collider, Collider)> begun = overlapping.Where( p => !touching.Contains( p ) ).ToList();
            touching = overlapping;
            // A pair is told only while both are still there after the messages before it.
            foreach ( (Collider a, Collider b) in begun ) if(a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy) {
                Contact( a, b );
                Contact( b, a );
            }
        }

        static void Contact( Collider self, Collider other ) {
            if(self.isTrigger || other.isTrigger) {
                self.gameObject.SendMessage( "OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver );
                return;
            }
            Vector3 normal = (other.transform.position - self.transform.position).normalized;
            ContactPoint contact = new ContactPoint { point = self.transform.position + normal * self.radius, normal = normal, otherCollider = other };
            self.gameObject.SendMessage( "OnCollisionEnter", new Collision { contacts = new[] { contact } }, SendMessageOptions.DontRequireReceiver );
        }
    }
}
