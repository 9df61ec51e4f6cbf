using System;

namespace CommandLibrary
{
    /// <summary>
    /// A value read and written through a getter and a setter, so commands can animate a field
    /// or property they do not own.
    /// </summary>
    public class Ref<T>
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;

        public Ref(Func<T> getter, Action<T> setter)
        {
            this.getter = getter;
            this.setter = setter;
        }

        public T Value
        {
            get { return getter(); }
            set { setter(value); }
        }
    }
}
