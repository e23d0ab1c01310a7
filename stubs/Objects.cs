// Stand-in for the Unity engine (UnityEngine), which is not here and is not rebuilt: the objects,
// components and messages that the scripts, the pool and the host call, and no others.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        // A destroyed object tests false, as in the engine.
        public static implicit operator bool( Object obj ) { return obj != null && !obj.destroyed; }

        // Marks the object; it is removed at the end of the frame.
        public static void Destroy( Object obj ) { Engine.destroyQueue.Add( obj ); }

        // A copy of the object with copies of its components; references to the original's own
        // components and transform point at the copy's.
        public static GameObject Instantiate( GameObject original ) {
            GameObject copy = new GameObject( original.name ) { tag = original.tag, layer = original.layer };
            copy.components.Clear();
            var map = new Dictionary<Object, Object> { [original] = copy };
            foreach ( Component c in original.components ) {
                Component k = (Component)c.MemberwiseClone();
                k.gameObject = copy;
                copy.components.Add( k );
                map[c] = k;
            }
            // Only this object's components are copied, not its child objects, while Unity's
            // Instantiate copies the whole hierarchy.
            copy.transform = (Transform)map[original.transform];
            copy.transform.parent = null;
            foreach ( Component k in copy.components )
                for ( Type t = k.GetType(); t != typeof(Component); t = t.BaseType )
                    foreach ( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
                        if(f.GetValue( k ) is Object o && map.TryGetValue( o, out Object n )) f.SetValue( k, n );
            // No Awake runs during Instantiate, unlike Unity for an active copy; here it runs at
            // SetActive(true), or at the next Engine.Frame once the copy is active.
            copy.active = original.active;
            return copy;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object {
        public string tag = "Untagged";
        public int layer;
        internal bool active = true;
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject( string name ) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add( this );
        }

        public bool activeInHierarchy {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        // Deactivating stops the coroutines below; activating wakes what has not yet woken.
        public void SetActive( bool value ) {
            active = value;
            if(!value) Engine.StopCoroutines( this );
            else foreach ( MonoBehaviour b in Engine.Behaviours() ) if(!b.awoken && b.transform.IsChildOf( transform )) Engine.Wake( b );
        }

        public T AddComponent<T>() where T : Component, new() {
            // The new component's Awake waits for the next Engine.Frame, where Unity runs it
            // inside AddComponent on an active object.
            T c = new T { gameObject = this };
            components.Add( c );
            return c;
        }

        public static GameObject Find( string name ) {
            return Engine.objects.FirstOrDefault( o => o.name == name && o.activeInHierarchy );
        }

        public Component GetComponent( string type ) { return components.FirstOrDefault( c => c.GetType().Name == type ); }
        public Component GetComponent( Type type ) { return components.FirstOrDefault( type.IsInstanceOfType ); }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        // Calls the method on every MonoBehaviour of the object, with the value where it takes one.
        public void SendMessage( string methodName, object value, SendMessageOptions options ) {
            bool received = false;
            foreach ( MonoBehaviour b in components.OfType<MonoBehaviour>().ToList() ) received |= Engine.Call( b, methodName, value );
            if(!received && options == SendMessageOptions.RequireReceiver) Console.Error.WriteLine( "SendMessage " + methodName + " has no receiver on " + name );
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return gameObject.GetComponent<Rigidbody>(); } }
        public Collider collider { get { return gameObject.GetComponent<Collider>(); } }
        public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
        public Animation animation { get { return gameObject.GetComponent<Animation>(); } }
        public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
        public string tag { get { return gameObject.tag; } }
        public Component GetComponent( string type ) { return gameObject.GetComponent( type ); }
        public Component GetComponent( Type type ) { return gameObject.GetComponent( type ); }

        public void SendMessage( string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver ) {
            gameObject.SendMessage( methodName, null, options );
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine( IEnumerator routine ) { return Engine.StartCoroutine( this, routine ); }
        public Coroutine StartCoroutine_Auto( IEnumerator routine ) { return StartCoroutine( routine ); }

        public void StopCoroutine( string methodName ) {
            foreach ( Coroutine c in Engine.coroutines ) if(c.owner == this && c.name == methodName) c.stopped = true;
        }

        public void InvokeRepeating( string methodName, float time, float repeatRate ) {
            Engine.invokes.Add( new Engine.Invoke { owner = this, method = methodName, next = Engine.now + time, rate = repeatRate } );
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll( i => i.owner == this ); }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool stopped;
        internal double resumeAt;
        internal int resumeFrame;
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds( float seconds ) { this.seconds = seconds; }
    }

    // Positions and rotations are local to the parent, which the host sets.
    public class Transform : Component {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position {
            get { return parent == null ? localPosition : parent.TransformPoint( localPosition ); }
            set { localPosition = parent == null ? value : Quaternion.Inverse( parent.rotation ) * (value - parent.position); }
        }
        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse( parent.rotation ) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler( value ); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler( value ); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint( Vector3 point ) { return position + rotation * point; }
        public Vector3 TransformPoint( float x, float y, float z ) { return TransformPoint( new Vector3( x, y, z ) ); }

        // Turns the forward axis to the point, with the world up: yaw and pitch, no roll.
        public void LookAt( Vector3 worldPosition ) {
            Vector3 d = worldPosition - position;
            float pitch = -MathF.Atan2( d.y, MathF.Sqrt( d.x * d.x + d.z * d.z ) ), yaw = MathF.Atan2( d.x, d.z );
            rotation = Quaternion.Euler( new Vector3( pitch, yaw, 0 ) * Mathf.Rad2Deg );
        }

        // Turns about the object's own axes.
        public void Rotate( Vector3 eulerAngles ) { localRotation = localRotation * Quaternion.Euler( eulerAngles ); }

        public bool IsChildOf( Transform ancestor ) {
            return this == ancestor || (parent != null && parent.IsChildOf( ancestor ));
        }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public void MovePosition( Vector3 position ) { transform.position = position; }
    }

    // Colliders are spheres about the object's position.
    public class Collider : Behaviour {
        /// <summary>
        /// Unity's Collider has no radius; only SphereCollider does.
        /// </summary>
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Collision {
        public ContactPoint[] contacts;
    }

    public struct ContactPoint {
        public Vector3 point;
        public Vector3 normal;
        public Collider otherCollider;
    }

    public class ConstantForce : Behaviour {
        public Vector3 relativeForce;
    }

    // Sound, animation, particles and drawing are not played or drawn here.
    public class ParticleSystem : Component {
        public void Play() {}
        public void Stop() {}
    }

    public class AudioSource : Behaviour {
        public void Play() {}
    }

    public class Animation : Behaviour {
        public void Play( string animation ) {}
    }

    public class Renderer : Behaviour {
    }

    public struct LayerMask {
        public int value;
    }
}
