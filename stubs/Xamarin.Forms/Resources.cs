// Stand-in for Xamarin.Forms: ResourceDictionary, Style / Setter, Trigger, Behavior and StyleSheets.StyleSheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly Collection<ResourceDictionary> merged = new Collection<ResourceDictionary>();

        public ICollection<ResourceDictionary> MergedDictionaries => merged;

        public void Add(string key, object value)
        {
            if (values.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            values[key] = value;
        }

        public object this[string key]
        {
            get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The resource '{key}' is not present in the dictionary.");
            set => values[key] = value;
        }

        public bool TryGetValue(string key, out object value)
        {
            if (values.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--) if (merged[i] != null && merged[i].TryGetValue(key, out value)) return true;
            return false;
        }

        public bool ContainsKey(string key) => values.ContainsKey(key);
        public bool Remove(string key) => values.Remove(key);
        public ICollection<string> Keys => values.Keys;
        public int Count => values.Count;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal IEnumerable<Setter> AllSetters() => BasedOn == null ? Setters : BasedOn.AllSetters().Concat(Setters);
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
    }

    public abstract class TriggerBase : BindableObject
    {
        internal TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        internal abstract void AttachTo(BindableObject owner);
        internal abstract void DetachFrom(BindableObject owner);
    }

    // applies its setters while the owner's Property equals Value
    [ContentProperty("Setters")]
    public sealed class Trigger : TriggerBase
    {
        readonly List<BindableObject> owners = new List<BindableObject>();
        public Trigger(Type targetType) : base(targetType) { }
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();

        internal override void AttachTo(BindableObject owner)
        {
            owners.Add(owner);
            owner.PropertyChanged += OwnerChanged;
            Evaluate(owner);
        }

        internal override void DetachFrom(BindableObject owner)
        {
            owners.Remove(owner);
            owner.PropertyChanged -= OwnerChanged;
            foreach (var s in Setters) owner.ClearAt(s.Property, LTrigger);
        }

        void OwnerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Property != null && e.PropertyName == Property.PropertyName) Evaluate((BindableObject)sender);
        }

        void Evaluate(BindableObject owner)
        {
            if (Property == null) return;
            var want = Value;
            if (want != null && !Property.ReturnType.IsInstanceOfType(want)) ValueConverter.TryConvert(want, Property.ReturnType, out want);
            bool on = Equals(owner.GetValue(Property), want);
            foreach (var s in Setters)
                if (on) owner.SetAt(s.Property, s.Value, LTrigger, false); else owner.ClearAt(s.Property, LTrigger);
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        /// <summary>
        /// No check is made that the bindable is an instance of AssociatedType, where Xamarin.Forms
        /// throws InvalidOperationException. Here a Behavior&lt;T&gt; given the wrong type fails
        /// instead on the cast to T in OnAttachedTo.
        /// </summary>
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }
}

namespace Xamarin.Forms.StyleSheets
{
    // App.xaml lists a style sheet among its resources; it is kept, not applied (there is no drawing)
    public sealed class StyleSheet
    {
        public string Source { get; set; }
    }
}
