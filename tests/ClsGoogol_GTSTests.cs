/*
 * Checks the driver through the abstract ClsMoveCard against the simulated card 0, asserting
 * return codes, positions, IO words and the error lines it logs. The constructor routes standard
 * error into a StringWriter, so every Log.LogErr line can be read back. It then opens the card
 * with 4 axes. Motion tests poll with Until, because simulated moves take real time at their
 * velocity. Some tests call gts.mc directly to reopen the card, read stored home parameters or set
 * input words, which the abstract interface cannot do.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ControlCard;
using GoogolTech_GTS;
using Xunit;

namespace GoogolTech_GTS_Tests
{
    /// <summary>
    /// The driver held as a ClsMoveCard on the simulated card 0, opened afresh by each test. The
    /// card's state is shared, so the tests stay in this one class, which xunit runs one at a time.
    /// </summary>
    public class ClsGoogol_GTSTests
    {
        const short CARD = 0;
        const short AXIS = 1;
        // Positions in the driver's IO type table.
        const short GPI = 0;
        const short GPO = 1;
        const short LIMIT_POSITIVE = 2;
        const short ENABLE = 6;
        /// <summary>
        /// xunit builds a new instance for each test, so each test gets its own driver and log. The
        /// simulated card is static, though, and keeps what earlier tests left on it.
        /// </summary>
        ClsMoveCard card = new ClsGoogol_GTS();
        StringWriter log = new StringWriter();

        public ClsGoogol_GTSTests()
        {
            // Logged reads this writer, so any error the driver logs during a test can be asserted
            // on.
            Console.SetError(log);
            // Each test relies on this open to put the card back in order after the previous test.
            Assert.Equal(0, card.OpenCard(CARD, 4));
        }

        static void Until(Func<bool> done)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Polls every 5 ms for up to 10 s. The final assert runs done once more, so a timeout
            // fails the test instead of passing silently.
            while (!done() && sw.ElapsedMilliseconds < 10000)
                Thread.Sleep(5);
            Assert.True(done());
        }

        void WaitStill()
        {
            Until(() => card.Axis_isMoving(CARD, AXIS) == 0);
        }

        double Prf()
        {
            double val;
            Assert.Equal(0, card.Get_Current_Profile_Pos(CARD, AXIS, out val));
            return val;
        }

        string[] Logged()
        {
            // Splitting on '\n' leaves a trailing '\r' on Windows lines, which the Contains checks
            // tolerate. Clearing the buffer means the next call sees only lines logged since this
            // one.
            string[] lines = log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            log.GetStringBuilder().Clear();
            return lines;
        }

        [Fact]
        public void OpenCard_ThenCloseCard_SwitchesEveryAxisOffAndCloses()
        {
            Assert.Equal(0, card.Axis_On(CARD, 1));
            Assert.Equal(0, card.Axis_On(CARD, 4));
            card.CloseCard(CARD);
            int val = 0;
            // The card is closed now, so reading the enable word fails.
            Assert.NotEqual(0, card.ReadOut(CARD, ENABLE, ref val));
            // Reopened without the driver's reset, the card shows what CloseCard left.
            Assert.Equal(0, gts.mc.GT_Open(CARD, 0, 1));
            // A zero word shows that CloseCard switched off axes 1 and 4 before closing.
            Assert.Equal(0, card.ReadOut(CARD, ENABLE, ref val));
            Assert.Equal(0, val);
        }

        [Fact]
        public void OpenCard_TakesOnly4Or8Axes_AndNeedsTheConfigFile()
        {
            Assert.Equal(0, card.OpenCard(CARD, 8));
            Logged();
            // The refused open must log exactly one line naming the count 6.
            Assert.Equal(-1, card.OpenCard(CARD, 6));
            Assert.Contains("6", Assert.Single(Logged()));
            Assert.NotEqual(0, card.OpenCard(1, 4));
            // Card 1 fails at GT_LoadConfig, which in the simulation fails only when the config
            // file cannot be read.
            Assert.Contains("GT_LoadConfig", Assert.Single(Logged()));
        }

        [Fact]
        public void Servo_OnAndOff_ShowsInTheEnableOutputs()
        {
            Assert.Equal(0, card.Axis_Init(CARD, 1));
            // The test expects writing enable channel 3 to show as axis 3's servo, since the
            // simulated enable word is built from servo states.
            Assert.Equal(0, card.WriteOutbit(CARD, 3, 1, ENABLE));
            Assert.Equal(1, card.ReadOutBit(CARD, 1, ENABLE));
            Assert.Equal(0, card.ReadOutBit(CARD, 2, ENABLE));
            Assert.Equal(1, card.ReadOutBit(CARD, 3, ENABLE));
            Assert.Equal(0, card.Axis_Off(CARD, 1));
            Assert.Equal(0, card.WriteOutbit(CARD, 3, 0, ENABLE));
            Assert.Equal(0, card.Axis_On(CARD, 2));
            int val = 0;
            Assert.Equal(0, card.ReadOut(CARD, ENABLE, ref val));
            // Only axis 2 is left on, and axis n sits in bit n-1, so the word is 0b10.
            Assert.Equal(0b10, val);
        }

        [Fact]
        public void AlarmAndLimits_OnAndOffWithTheirDefaults_AndReset()
        {
            Assert.Equal(0, card.Axis_AlarmOn(CARD, AXIS));
            // Exercises the defaults: no axis given to AlarmOff and no limit type given to LmtsOn.
            // An empty log shows that none of these calls failed.
            Assert.Equal(0, card.Axis_AlarmOff(CARD));
            Assert.Equal(0, card.Axis_LmtsOn(CARD, AXIS));
            Assert.Equal(0, card.Axis_LmtsOff(CARD, 0));
            Assert.Equal(0, card.Axis_Reset(CARD, AXIS));
            Assert.Empty(Logged());
        }

        [Fact]
        public void MovePos_TruncatesTheTarget_AndMoveOffsetAddsToTheProfile()
        {
            // At 0.1 counts per ms the 100-count move takes about 1000 ms, so the axis is still
            // moving and not yet in place when checked.
            Assert.Equal(0, card.Move_Pos(CARD, AXIS, 100.9, 0.1, 1, 1));
            Assert.Equal(1, card.Axis_isMoving(CARD, AXIS));
            Assert.Equal(1, card.Axis_InPlace(CARD, AXIS, 1));
            WaitStill();
            Assert.Equal(100, Prf());
            Assert.Equal(0, card.Axis_InPlace(CARD, AXIS, 1));

            // From 100, an offset of -30.5 gives 69.5, truncated to 69; at speed 10 that takes
            // about 3 ms.
            Assert.Equal(0, card.Move_Offset(CARD, AXIS, -30.5, 10, 1, 1));
            WaitStill();
            double enc;
            Assert.Equal(0, card.Get_Current_Encoder_Pos(CARD, AXIS, out enc));
            // The simulated encoder equals the profile, so it shows the truncated target exactly.
            Assert.Equal(69, enc);
        }

        [Fact]
        public void VMove_Dir1RunsPositiveAndDir0Negative_UntilStopped()
        {
            Assert.Equal(0, card.VMove(CARD, AXIS, 1, 1, 1, 1));
            Until(() => Prf() > 5);
            Assert.Equal(0, card.Axis_SmoothStop(CARD, AXIS));
            // The simulation stops at once, so the axis already reads still when the stop call
            // returns.
            Assert.Equal(0, card.Axis_isMoving(CARD, AXIS));
            double stopped = Prf();

            Assert.Equal(0, card.VMove(CARD, AXIS, 0, 1, 1, 1));
            Until(() => Prf() < stopped - 5);
            Assert.Equal(1, card.Axis_isMoving(CARD, AXIS));
            Assert.Equal(0, card.Axis_EStop(CARD, AXIS));
            Assert.Equal(0, card.Axis_isMoving(CARD, AXIS));
            // Two equal reads in a row prove the position stays frozen after the emergency stop.
            Assert.Equal(Prf(), Prf());
        }

        [Fact]
        public void ZeroPos_RefusedWhileMoving_ZeroesWhenStill()
        {
            Assert.Equal(0, card.VMove(CARD, AXIS, 1, 1, 1, 1));
            Until(() => Prf() > 5);
            // The closed-card test ties ZeroPos to GT_GetSts, so the driver checks motion status
            // first and refuses a moving axis with -1986.
            Assert.Equal(-1986, card.Axis_ZeroPos(CARD, AXIS));
            Assert.Equal(0, card.Axis_EStop(CARD, AXIS));
            // The refused zeroing must leave the position untouched.
            Assert.True(Prf() > 5);
            Assert.Equal(0, card.Axis_ZeroPos(CARD, AXIS));
            Assert.Equal(0, Prf());
        }

        [Fact]
        public void Home_RunsUntilItReachesHome()
        {
            // At speed 100 the 1000-count move takes about 10 ms.
            Assert.Equal(0, card.Move_Pos(CARD, AXIS, 1000, 100, 1, 1));
            WaitStill();
            // At speed 1 the run from 1000 back to home takes about 1 s, so the search still reads
            // as running right after the call.
            Assert.Equal(0, card.Axis_Home(CARD, AXIS, 0, 5000, 0, 1));
            Assert.Equal(1, card.Axis_IsHomeOk(CARD, AXIS));
            Until(() => card.Axis_IsHomeOk(CARD, AXIS) == 0);
            // With a home offset of 0, the simulated home ends at 0.
            Assert.Equal(0, Prf());
        }

        [Fact]
        public void Home_TypeSetsTheDirection_AndSpeedsComeFromVel()
        {
            gts.mc.THomePrm prm;
            card.Axis_Home(CARD, AXIS, 0, 5000, 200, 50);
            gts.mc.GT_GetHomePrm(CARD, AXIS, out prm);
            Assert.Equal(-1, prm.moveDir);
            // vel 50 gives a fast speed of 50 and a slow speed of 5, with acc and dec fixed at
            // 0.5. The 5000 and 200 arguments pass through as search distance and offset.
            Assert.Equal((50.0, 5.0, 0.5, 0.5, 5000, 200), (prm.velHigh, prm.velLow, prm.acc, prm.dec, prm.searchHomeDistance, prm.homeOffset));
            card.Axis_Home(CARD, AXIS, 1, 5000, 0, 50);
            gts.mc.GT_GetHomePrm(CARD, AXIS, out prm);
            Assert.Equal(1, prm.moveDir);
            // Only home types 0 and 1 are accepted; type 2 throws instead of returning an error
            // code.
            Assert.Throws<IndexOutOfRangeException>(() => card.Axis_Home(CARD, AXIS, 2, 5000, 0, 50));
            Logged();
            Assert.NotEqual(0, card.Axis_Home(CARD, AXIS, 0, 5000, 0, 0));
            // A zero speed reaches GT_GoHome, which refuses velHigh <= 0, and the driver logs that
            // one failure.
            Assert.Contains("GT_GoHome", Assert.Single(Logged()));
        }

        [Fact]
        public void Outputs_WrittenAndReadBackByOneBasedChannel()
        {
            Assert.Equal(0, card.WriteOutbit(CARD, 3, 1, GPO));
            Assert.Equal(1, card.ReadOutBit(CARD, 3, GPO));
            // Channel 4 was never written, so it reads 0.
            Assert.Equal(0, card.ReadOutBit(CARD, 4, GPO));
            int val = 0;
            Assert.Equal(0, card.ReadOut(CARD, GPO, ref val));
            // Channel 3 is bit 2, so the whole output word is 0b100.
            Assert.Equal(0b100, val);
            Assert.Equal(0, card.WriteOutbit(CARD, 3, 0, GPO));
            Assert.Equal(0, card.ReadOutBit(CARD, 3, GPO));
        }

        [Fact]
        public void Inputs_ReadThroughTheTypeTable_ByWordAndOneBasedChannel()
        {
            // The card's own input types: 4 general inputs, 0 positive limits.
            gts.mc.SetDi(CARD, 4, 0b100);
            // SetDi needs only a held card, not an open one, and sets the whole input word of a
            // type at once.
            gts.mc.SetDi(CARD, 0, 0x5A);
            int val = 0;
            Assert.Equal(0, card.ReadIn(CARD, GPI, ref val));
            Assert.Equal(0b100, val);
            Assert.Equal(0, card.ReadIn(CARD, LIMIT_POSITIVE, ref val));
            Assert.Equal(0x5A, val);
            // Channel 3 is bit 2 of 0b100, so it reads 1; channel 2 is bit 1, so it reads 0.
            Assert.Equal(1, card.ReadInBit(CARD, 3, GPI));
            Assert.Equal(0, card.ReadInBit(CARD, 2, GPI));
        }

        [Fact]
        public void ClosedCard_CallsFailAndLogTheCall()
        {
            card.CloseCard(CARD);
            // Drains whatever the close logged, so each call below is matched only with its own
            // line.
            Logged();
            double pos;
            int val = 0;
            // Each entry pairs a driver call with the first card function expected to fail inside
            // it. For example, Move_Pos fails at GT_PrfTrap, Move_Offset at GT_GetPrfPos and
            // Axis_Home at GT_GetHomePrm.
            var calls = new (string, Func<int>)[]
            {
                ("GT_AxisOn", () => card.Axis_On(CARD, AXIS)),
                ("GT_AxisOff", () => card.Axis_Off(CARD, AXIS)),
                ("GT_AlarmOn", () => card.Axis_AlarmOn(CARD, AXIS)),
                ("GT_AlarmOff", () => card.Axis_AlarmOff(CARD)),
                ("GT_LmtsOn", () => card.Axis_LmtsOn(CARD, AXIS)),
                ("GT_LmtsOff", () => card.Axis_LmtsOff(CARD, AXIS)),
                ("GT_ClrSts", () => card.Axis_Reset(CARD, AXIS)),
                ("GT_GetSts", () => card.Axis_ZeroPos(CARD, AXIS)),
                ("GT_GetSts", () => card.Axis_InPlace(CARD, AXIS, 1)),
                ("GT_SetVel", () => card.AxisSetSpeed(CARD, AXIS, 1)),
                ("GT_GetPrfPos", () => card.Move_Offset(CARD, AXIS, 1, 1, 1, 1)),
                ("GT_GetEncPos", () => card.Get_Current_Encoder_Pos(CARD, AXIS, out pos)),
                ("GT_PrfTrap", () => card.Move_Pos(CARD, AXIS, 1, 1, 1, 1)),
                ("GT_PrfJog", () => card.VMove(CARD, AXIS, 1, 1, 1, 1)),
                ("GT_Stop", () => card.Axis_EStop(CARD, AXIS)),
                ("GT_GetHomePrm", () => card.Axis_Home(CARD, AXIS, 0, 5000, 0, 1)),
                ("GT_GetHomeStatus", () => card.Axis_IsHomeOk(CARD, AXIS)),
                ("GT_GetDo", () => card.ReadOut(CARD, GPO, ref val)),
                ("GT_SetDoBit", () => card.WriteOutbit(CARD, 1, 1, GPO)),
            };
            foreach (var (name, call) in calls)
            {
                Assert.NotEqual(0, call());
                // Exactly one line per call shows the driver stops at the first failing card call.
                Assert.Contains(name, Assert.Single(Logged()));
            }
            // ReadInBit returns -1 and logs two lines: first the GT_GetDi failure, then a line
            // naming the requested channel.
            Assert.Equal(-1, card.ReadInBit(CARD, 7, GPI));
            string[] lines = Logged();
            Assert.Contains("GT_GetDi", lines[0]);
            Assert.Contains("in_index:7", lines[1]);
        }
    }
}
