// Stand-in for the Unity engine's time, input, application, screen, saved preferences and log,
// which are not here. The host sets the input, the platform and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime;
        public static float timeScale = 1;
        public static float time { get { return (float)Engine.now; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<string> buttons = new HashSet<string>();
        public static List<Touch> touches = new List<Touch>();
        internal static HashSet<string> last = new HashSet<string>();

        /// <summary>
        /// An axis or button name that was never set gives 0 or false in this stub, unlike Unity,
        /// which throws an ArgumentException for a name its input settings do not define.
        /// </summary>
        public static float GetAxis( string axisName ) { return axes.TryGetValue( axisName, out float value ) ? value : 0; }
        public static bool GetButton( string buttonName ) { return buttons.Contains( buttonName ); }
        // True on the first frame the button is held.
        public static bool GetButtonDown( string buttonName ) { return buttons.Contains( buttonName ) && !last.Contains( buttonName ); }
        public static bool anyKey { get { return buttons.Count > 0; } }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch( int index ) { return touches[index]; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsEditor, WindowsPlayer, IPhonePlayer, Android }

    public static class Application {
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static int targetFrameRate;
        // The level asked for, which the host loads after the frame; -1 for none.
        public static int levelToLoad = -1;
        public static void LoadLevel( int index ) { levelToLoad = index; }
    }

    public static class Screen {
        public static int width = 1024, height = 768;
        public static bool showCursor = true;
    }

    // Kept in PlayerPrefs.txt in the current folder, one key=value a line.
    public static class PlayerPrefs {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values {
            get {
                return values ??= File.Exists( file ) ? File.ReadAllLines( file ).Select( l => l.Split( '=', 2 ) ).ToDictionary( p => p[0], p => p[1] ) : new Dictionary<string, string>();
            }
        }

        public static float GetFloat( string key ) { return Values.TryGetValue( key, out string v ) ? float.Parse( v, CultureInfo.InvariantCulture ) : 0; }
        public static int GetInt( string key ) { return (int)GetFloat( key ); }
        public static void SetFloat( string key, float value ) { Values[key] = value.ToString( CultureInfo.InvariantCulture ); }
        public static void DeleteAll() { values = new Dictionary<string, string>(); }
        public static void Save() { File.WriteAllLines( file, Values.Select( p => p.Key + "=" + p.Value ) ); }
    }

    public static class Debug {
        public static void Log( object message ) { Console.Error.WriteLine( message ); }
    }
}
