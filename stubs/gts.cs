// Stand-in for the maker's gts.cs (the class over gts.dll) and for the GTS card itself: neither
// can be had here, so this simulates a card in memory, with only the members the driver calls.
// SetDi is the one member the maker's class lacks: it sets the input wiring for tests and the example.
#pragma warning disable CS8981 // the class is named mc by its callers
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace gts
{
    public class mc
    {
        public struct THomePrm
        {
            public short mode;
            public short moveDir;
            public short edge;
            public double velHigh;
            public double velLow;
            public double acc;
            public double dec;
            public int homeOffset;
            public int searchHomeDistance;
        }

        public struct THomeStatus
        {
            public short run;
        }

        public struct TTrapPrm
        {
            public double acc;
            public double dec;
            public short smoothTime;
        }

        public struct TJogPrm
        {
            public double acc;
            public double dec;
        }

        class Axis
        {
            public bool servo;
            public bool jog;
            public bool moving;
            public bool homing;
            public TTrapPrm trap;
            public TJogPrm jogPrm;
            public THomePrm home;
            public double vel;
            public double target;
            public double pos;
            public double from;
            public double to;
            public double speed;
            public long start;
        }

        class Card
        {
            public bool open;
            public Axis[] axes = NewAxes();
            public Dictionary<short, int> di = new Dictionary<short, int>();
            public Dictionary<short, int> dout = new Dictionary<short, int>();
        }

        /// <summary>
        /// What every refused call returns; success is 0.
        /// </summary>
        const short ERR = -1;
        const int AXES = 8;
        const short MC_ENABLE = 10;
        static readonly Card[] cards = { new Card(), new Card(), new Card(), new Card() };

        static Axis[] NewAxes()
        {
            Axis[] axes = new Axis[AXES];
            for (int i = 0; i < AXES; i++)
                axes[i] = new Axis();
            return axes;
        }

        static Card Held(short cardNum)
        {
            return cardNum >= 0 && cardNum < cards.Length ? cards[cardNum] : null;
        }

        static Card Opened(short cardNum)
        {
            Card card = Held(cardNum);
            return card != null && card.open ? card : null;
        }

        /// <summary>
        /// Axes first..first+count-1 of an open card, or null when the card is not open or the
        /// range leaves 1..8.
        /// </summary>
        static Axis[] Axes(short cardNum, short first, short count)
        {
            Card card = Opened(cardNum);
            if (card == null || first < 1 || count < 1 || first + count - 1 > AXES)
                return null;
            Axis[] axes = new Axis[count];
            Array.Copy(card.axes, first - 1, axes, 0, count);
            return axes;
        }

        static Axis At(short cardNum, short axis)
        {
            Axis[] axes = Axes(cardNum, axis, 1);
            return axes == null ? null : axes[0];
        }

        /// <summary>
        /// Applies set to the axis, or refuses when the card is not open or the axis leaves 1..8.
        /// </summary>
        static short With(short cardNum, short axis, Action<Axis> set)
        {
            Axis a = At(cardNum, axis);
            if (a == null)
                return ERR;
            set(a);
            return 0;
        }

        /// <summary>
        /// Axes of an open card whose bits are set in mask (axis n = bit n-1), or null.
        /// </summary>
        static List<Axis> Masked(short cardNum, int mask)
        {
            Card card = Opened(cardNum);
            if (card == null || (mask & ~((1 << AXES) - 1)) != 0)
                return null;
            List<Axis> axes = new List<Axis>();
            for (int n = 1; n <= AXES; n++)
            {
                if ((mask & 1 << n - 1) != 0)
                    axes.Add(card.axes[n - 1]);
            }
            return axes;
        }

        /// <summary>
        /// 0 for an open card and axis 1..8, or 0 / -1 for every axis.
        /// </summary>
        static short AllOrOne(short cardNum, short axis)
        {
            return Opened(cardNum) != null && axis >= -1 && axis <= AXES ? (short)0 : ERR;
        }

        /// <summary>
        /// Brings the axis's position up to now; a move that has covered its distance stops there.
        /// </summary>
        static void Settle(Axis axis)
        {
            if (!axis.moving)
                return;
            double dist = Stopwatch.GetElapsedTime(axis.start).TotalMilliseconds * axis.speed;
            if (dist >= Math.Abs(axis.to - axis.from))
            {
                axis.pos = axis.to;
                axis.moving = false;
            }
            else
            {
                axis.pos = axis.from + Math.Sign(axis.to - axis.from) * dist;
            }
        }

        /// <summary>
        /// Moves in this stub run at constant speed from the first millisecond and ignore the acc,
        /// dec and smoothTime values. The card instead ramps the speed up and down along its
        /// profile.
        /// </summary>
        static void Start(Axis axis, double to, double vel, bool homing)
        {
            Settle(axis);
            axis.from = axis.pos;
            axis.to = to;
            axis.speed = Math.Abs(vel);
            axis.start = Stopwatch.GetTimestamp();
            axis.moving = true;
            axis.homing = homing;
        }

        public static short GT_Open(short cardNum, short channel, short param)
        {
            Card card = Held(cardNum);
            if (card == null)
                return ERR;
            card.open = true;
            return 0;
        }

        public static short GT_Close(short cardNum)
        {
            Card card = Opened(cardNum);
            if (card == null)
                return ERR;
            card.open = false;
            return 0;
        }

        public static short GT_Reset(short cardNum)
        {
            Card card = Opened(cardNum);
            if (card == null)
                return ERR;
            card.axes = NewAxes();
            card.dout.Clear();
            return 0;
        }

        /// <summary>
        /// Only checks that the file can be read; its settings are not applied, unlike on the card,
        /// which loads them.
        /// </summary>
        public static short GT_LoadConfig(short cardNum, string pFile)
        {
            if (Opened(cardNum) == null)
                return ERR;
            try
            {
                File.ReadAllText(pFile.Replace('\\', Path.DirectorySeparatorChar));
            }
            catch (Exception)
            {
                return ERR;
            }
            return 0;
        }

        /// <summary>
        /// Only checks the axis range; this stub keeps no alarm or limit flags to clear, unlike the
        /// card.
        /// </summary>
        public static short GT_ClrSts(short cardNum, short axis, short count)
        {
            return Axes(cardNum, axis, count) == null ? ERR : (short)0;
        }

        public static short GT_AxisOn(short cardNum, short axis)
        {
            return With(cardNum, axis, a => a.servo = true);
        }

        public static short GT_AxisOff(short cardNum, short axis)
        {
            return With(cardNum, axis, a => a.servo = false);
        }

        /// <summary>
        /// Alarm and limit calls here only validate their arguments; no alarm or limit input ever
        /// stops an axis, as it would on the card.
        /// </summary>
        public static short GT_AlarmOn(short cardNum, short axis)
        {
            return AllOrOne(cardNum, axis);
        }

        public static short GT_AlarmOff(short cardNum, short axis)
        {
            return AllOrOne(cardNum, axis);
        }

        public static short GT_LmtsOn(short cardNum, short axis, short limitType)
        {
            return limitType >= -1 && limitType <= 1 ? AllOrOne(cardNum, axis) : ERR;
        }

        public static short GT_LmtsOff(short cardNum, short axis, short limitType)
        {
            return limitType >= -1 && limitType <= 1 ? AllOrOne(cardNum, axis) : ERR;
        }

        public static short GT_PrfTrap(short cardNum, short axis)
        {
            return With(cardNum, axis, a => a.jog = false);
        }

        public static short GT_PrfJog(short cardNum, short axis)
        {
            return With(cardNum, axis, a => a.jog = true);
        }

        public static short GT_GetTrapPrm(short cardNum, short axis, out TTrapPrm pPrm)
        {
            Axis a = At(cardNum, axis);
            pPrm = new TTrapPrm();
            if (a == null || a.jog)
                return ERR;
            pPrm = a.trap;
            return 0;
        }

        public static short GT_SetTrapPrm(short cardNum, short axis, ref TTrapPrm pPrm)
        {
            Axis a = At(cardNum, axis);
            if (a == null || a.jog)
                return ERR;
            a.trap = pPrm;
            return 0;
        }

        public static short GT_GetJogPrm(short cardNum, short axis, out TJogPrm pPrm)
        {
            Axis a = At(cardNum, axis);
            pPrm = new TJogPrm();
            if (a == null || !a.jog)
                return ERR;
            pPrm = a.jogPrm;
            return 0;
        }

        public static short GT_SetJogPrm(short cardNum, short axis, ref TJogPrm pPrm)
        {
            Axis a = At(cardNum, axis);
            if (a == null || !a.jog)
                return ERR;
            a.jogPrm = pPrm;
            return 0;
        }

        public static short GT_SetVel(short cardNum, short axis, double vel)
        {
            return With(cardNum, axis, a => a.vel = vel);
        }

        public static short GT_SetPos(short cardNum, short axis, int pos)
        {
            return With(cardNum, axis, a => a.target = pos);
        }

        public static short GT_Update(short cardNum, int mask)
        {
            List<Axis> axes = Masked(cardNum, mask);
            if (axes == null)
                return ERR;
            foreach (Axis a in axes)
            {
                if (a.jog)
                    Start(a, a.vel < 0 ? double.NegativeInfinity : double.PositiveInfinity, a.vel, false);
                else
                    Start(a, a.target, a.vel, false);
            }
            return 0;
        }

        /// <summary>
        /// option is ignored: every masked axis halts at once where it stands, whereas the card can
        /// also bring an axis down along its deceleration.
        /// </summary>
        public static short GT_Stop(short cardNum, int mask, int option)
        {
            List<Axis> axes = Masked(cardNum, mask);
            if (axes == null)
                return ERR;
            foreach (Axis a in axes)
            {
                Settle(a);
                a.moving = false;
            }
            return 0;
        }

        /// <summary>
        /// Sets only bit 10 while the first axis moves and bit 11 otherwise; the card's status word
        /// also carries alarm, limit and servo flags.
        /// </summary>
        public static short GT_GetSts(short cardNum, short axis, out int pSts, short count, out uint pClock)
        {
            Axis[] axes = Axes(cardNum, axis, count);
            pSts = 0;
            pClock = (uint)Environment.TickCount64;
            if (axes == null)
                return ERR;
            Settle(axes[0]);
            pSts = axes[0].moving ? 1 << 10 : 1 << 11;
            return 0;
        }

        public static short GT_GetPrfPos(short cardNum, short axis, out double pValue, short count, out uint pClock)
        {
            Axis[] axes = Axes(cardNum, axis, count);
            pValue = 0;
            pClock = (uint)Environment.TickCount64;
            if (axes == null)
                return ERR;
            Settle(axes[0]);
            pValue = axes[0].pos;
            return 0;
        }

        /// <summary>
        /// The simulated encoder follows the profile exactly.
        /// </summary>
        public static short GT_GetEncPos(short cardNum, short axis, out double pValue, short count, out uint pClock)
        {
            return GT_GetPrfPos(cardNum, axis, out pValue, count, out pClock);
        }

        public static short GT_ZeroPos(short cardNum, short axis, short count)
        {
            Axis[] axes = Axes(cardNum, axis, count);
            if (axes == null)
                return ERR;
            foreach (Axis a in axes)
            {
                Settle(a);
                a.pos = 0;
            }
            return 0;
        }

        public static short GT_GetHomePrm(short cardNum, short axis, out THomePrm pHomePrm)
        {
            Axis a = At(cardNum, axis);
            pHomePrm = new THomePrm();
            if (a == null)
                return ERR;
            pHomePrm = a.home;
            return 0;
        }

        /// <summary>
        /// The simulated machine's home switch sits at position 0: the search runs at velHigh, which
        /// must be above 0, and ends homeOffset past the switch.
        /// </summary>
        public static short GT_GoHome(short cardNum, short axis, ref THomePrm pHomePrm)
        {
            Axis a = At(cardNum, axis);
            if (a == null || pHomePrm.velHigh <= 0)
                return ERR;
            a.home = pHomePrm;
            Start(a, pHomePrm.homeOffset, pHomePrm.velHigh, true);
            return 0;
        }

        public static short GT_GetHomeStatus(short cardNum, short axis, out THomeStatus pHomeStatus)
        {
            Axis a = At(cardNum, axis);
            pHomeStatus = new THomeStatus();
            if (a == null)
                return ERR;
            Settle(a);
            pHomeStatus.run = (short)(a.moving && a.homing ? 1 : 0);
            return 0;
        }

        public static short GT_SetDoBit(short cardNum, short doType, short doIndex, short value)
        {
            Card card = Opened(cardNum);
            if (card == null || doIndex < 1 || doIndex > 32)
                return ERR;
            int word;
            card.dout.TryGetValue(doType, out word);
            int bit = 1 << doIndex - 1;
            card.dout[doType] = value != 0 ? word | bit : word & ~bit;
            return 0;
        }

        /// <summary>
        /// The enable type reports the servo of axis n in bit n-1.
        /// </summary>
        public static short GT_GetDo(short cardNum, short doType, out int pValue)
        {
            Card card = Opened(cardNum);
            pValue = 0;
            if (card == null)
                return ERR;
            if (doType != MC_ENABLE)
            {
                card.dout.TryGetValue(doType, out pValue);
                return 0;
            }
            for (int n = 1; n <= AXES; n++)
            {
                if (card.axes[n - 1].servo)
                    pValue |= 1 << n - 1;
            }
            return 0;
        }

        public static short GT_GetDi(short cardNum, short diType, out int pValue)
        {
            Card card = Opened(cardNum);
            pValue = 0;
            if (card == null)
                return ERR;
            card.di.TryGetValue(diType, out pValue);
            return 0;
        }

        /// <summary>
        /// Not in the maker's class: sets the input word of a type, as the card's wiring would.
        /// </summary>
        public static short SetDi(short cardNum, short diType, int value)
        {
            Card card = Held(cardNum);
            if (card == null)
                return ERR;
            card.di[diType] = value;
            return 0;
        }
    }
}
