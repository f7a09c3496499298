/*
 * Small shared helpers for Unity code: a reusable string buffer, a marker attribute, extension
 * methods for liveness checks, coroutine stopping, component lookup, canvas placement, alpha
 * changes and log names, and cached coroutine wait objects. The only state kept here is the single
 * StringBuilder in SB and the wait instances in Wait.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Utility
{
    public static class SB
    {
        /// <summary>
        /// One buffer shared by all callers: AppendNew drops any text not yet taken, and
        /// ToStringClear empties it. AppendNew("a"), Append("b"), ToStringClear() gives "ab".
        /// </summary>
        private static readonly StringBuilder _sb = new StringBuilder();
	    public static void AppendNew(string s)
	    {
		    _sb.Clear();
		    _sb.Append(s);
	    }
	    
	    public static void Append(string s)
	    {
		    _sb.Append(s);
	    }
	    
	    public static string ToStringClear()
	    {
		    var str = _sb.ToString();
		    _sb.Clear();
		    return str;
	    }        
    }
    
    /// <summary>
    /// Marker only; it carries no data and applies to fields and properties.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Field | AttributeTargets.Property)]
    public class UniqueIdentifierAttribute : PropertyAttribute
    {
        public UniqueIdentifierAttribute()
        {
        }
    }
    
    public static class UnityExt
    {
        public static bool IsActive(this MonoBehaviour behaviour)
        {
            // Unity's overloaded null check also treats destroyed objects as null; only enabled is
            // tested, not whether the GameObject is active.
            return behaviour != null && behaviour.enabled;
        }
        
        public static bool IsActive(this AudioSource source)
        {
            return source != null && source.enabled;
        }
        
        public static bool IsAlive(this MonoBehaviour behaviour) => behaviour != null;

        /// <summary>
        /// Does nothing when either the behaviour or the coroutine is null.
        /// </summary>
        public static void Stop(this Coroutine coroutine, MonoBehaviour behaviour)
        {
            if (behaviour == null)
                return;
            
            if (coroutine == null)
                return;
            
            behaviour.StopCoroutine(coroutine);
        }
        
        public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();

            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }

            return component;
        }

        public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPos, Camera camera = null)
        {
            if (camera == null)
                camera = Camera.main;
            
            // Viewport coordinates run 0 to 1 from the bottom-left; scaling by sizeDelta and
            // subtracting half centres them, so with sizeDelta 1920x1080, viewport (0.5, 0.5)
            // gives (0, 0) and (1, 1) gives (960, 540).
            Vector3 viewportPos = camera.WorldToViewportPoint(worldPos);
            var rectTransform = canvas.GetComponent<RectTransform>();
            return new Vector2(
                (viewportPos.x * rectTransform.sizeDelta.x) - rectTransform.sizeDelta.x * 0.5f,
                (viewportPos.y * rectTransform.sizeDelta.y) - rectTransform.sizeDelta.y * 0.5f);
        }

        public static void SetAlpha(this Image image, float alpha)
        {
            // Color is a struct, so it is copied, changed and written back.
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
        
        public static void SetAlpha(this Material mat, float alpha)
        {
            var color = mat.color;
            color.a = alpha;
            mat.color = color;
        }

        /// <summary>
        /// For a Button named Play this gives "Button:: (Play) ".
        /// </summary>
        public static string ComponentName<T>(this T component) where T : Component =>
            component.GetType().Name + ":: ("+ component.name + ") ";

        public static string ScriptableObjectName<T>(this T scriptableObject) where T : ScriptableObject =>
            scriptableObject.GetType().Name + ":: (" + scriptableObject.name + ") ";

        public static void LogComponentNotAssigned(this MonoBehaviour behaviour)
        {
            Debug.LogError(behaviour.ComponentName() + " Component not assigned in the inspector");
        }
        
        public static string GenerateUniqueId() {
            return Guid.NewGuid().ToString();
        }
    }

    public static class Wait
    {
        /// <summary>
        /// Cached yield instructions, reused so a yield doesn't allocate a new object each time.
        /// </summary>
        public static readonly WaitForSeconds Second = new WaitForSeconds(1.0f);
        public static readonly WaitForSeconds TwoSeconds = new WaitForSeconds(2.0f);
        public static readonly WaitForSeconds ThreeSeconds = new WaitForSeconds(3.0f);
        public static readonly WaitForSeconds FiveSeconds = new WaitForSeconds(5.0f);
        public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate ForFixedUpdate = new WaitForFixedUpdate();
    }

}
