/*
 * Adds a third read-only item to the two-item Tuple; it is set only through the constructor.
 */
using System;

namespace Belrino.Mahjong
{
    public class Tuple<T1, T2, T3> : Tuple<T1, T2>
    {
        #region Properties

        public T3 Item3 { get; private set; }

        #endregion Properties

        #region Constructor

        public Tuple(T1 item1, T2 item2, T3 item3)
            : base(item1, item2)
        {
            Item3 = item3;
        }

        #endregion Constructor
    }
}
