/*
 * Exposes one shared options object with debug actions, grouped by Category: granting soft or hard
 * currency, and deleting all PlayerPrefs. It also defines attributes that tag option properties or
 * methods with a numeric range, a step size, a sort priority or a display name. OnPropertyChanged
 * raises PropertyChanged only when a handler is attached.
 */
using System;
using System.ComponentModel;
using PlayerControl;
using UnityEngine;


public delegate void SROptionsPropertyChanged(object sender, string propertyName);


public class SROptions
{
    /// <summary>
    /// Created when the type loads; Current always hands back this same instance.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }


    public event SROptionsPropertyChanged PropertyChanged;

    public void OnPropertyChanged(string propertyName)
    {
        // The null check skips raising the event when nobody has subscribed.
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }


    [Category("Money")]
    public void AddSoftCurrency()
    {
        PlayerProfile.AddSoftCurrency(100000, true);
    }
    
    [Category("Money")]
    public void AddHardCurrency()
    {
        PlayerProfile.AddHardCurrency(100, true);
    }

    [Category("Utilities")]
    public void ClearPlayerPrefs()
    {
        Debug.Log("Clearing PlayerPrefs");
        // DeleteAll wipes every PlayerPrefs key for the app, not just debug ones.
        PlayerPrefs.DeleteAll();
    }


    //Usage: [NumberRange(0, 10)] public int Volume { get; set; }
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// Stored exactly as passed; the constructor does not compare min with max.
        /// </summary>
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    //Usage: [Increment(0.5)] public double Pitch { get; set; }
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    //Usage: [Sort(-2)] public float Zoom { get; set; }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
}
