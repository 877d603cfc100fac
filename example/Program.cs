/*
 * Runs card 0, axis 1, through a typical machine sequence and prints each call's return code:
 * open, initialise, an absolute move, a relative move, a short jog, a home search, IO access, a
 * refused open and close. Every step goes through the one static ClsMoveCard field. The move and
 * home steps poll until the axis has stopped, so the printed positions show where each step ended.
 */
using System;
using System.Threading;
using ControlCard;
using GoogolTech_GTS;

namespace GoogolTech_GTS_Example
{
    /// <summary>
    /// Drives card 0 through the driver as a machine program would: run from the repository root,
    /// where config\GTS0.cfg lies.
    /// </summary>
    class Program
    {
        const short CARD = 0;
        const short AXIS = 1;
        const short GPI = 0;
        const short GPO = 1;
        /// <summary>
        /// Held as the abstract type, so Main uses only the card-neutral members; another driver
        /// would change only this initialiser.
        /// </summary>
        static ClsMoveCard card = new ClsGoogol_GTS();

        static void WaitMove()
        {
            // Loops only while the result is exactly 1, so an error code ends the wait as if the
            // axis had stopped.
            while (card.Axis_isMoving(CARD, AXIS) == 1)
                Thread.Sleep(10);
        }

        static void ShowPos(string step)
        {
            double prf, enc;
            card.Get_Current_Profile_Pos(CARD, AXIS, out prf);
            card.Get_Current_Encoder_Pos(CARD, AXIS, out enc);
            Console.WriteLine("{0}: profile {1} encoder {2} Axis_InPlace {3}", step, prf, enc, card.Axis_InPlace(CARD, AXIS, 1));
        }

        static void Main()
        {
            Console.WriteLine("OpenCard(0, 4): " + card.OpenCard(CARD, 4));
            Console.WriteLine("Axis_Init: " + card.Axis_Init(CARD, AXIS));

            Console.WriteLine("Move_Pos to 1000: " + card.Move_Pos(CARD, AXIS, 1000, 10, 0.5, 0.5));
            WaitMove();
            ShowPos("after Move_Pos");

            // Offsets the profile position, so after the first move this should end at 1000 - 250
            // = 750.
            Console.WriteLine("Move_Offset -250: " + card.Move_Offset(CARD, AXIS, -250, 10, 0.5, 0.5));
            WaitMove();
            ShowPos("after Move_Offset");

            Console.WriteLine("VMove positive: " + card.VMove(CARD, AXIS, 1, 5, 0.5, 0.5));
            // The jog runs for about 100 ms before the smooth stop ends it.
            Thread.Sleep(100);
            Console.WriteLine("Axis_SmoothStop: " + card.Axis_SmoothStop(CARD, AXIS));
            ShowPos("after VMove");

            // homeType 0 searches in the negative direction, 100000 is the search distance, 0 the
            // home offset and 20 the fast speed. Axis_IsHomeOk reads 1 while the search still
            // runs, so the loop waits for 0.
            Console.WriteLine("Axis_Home: " + card.Axis_Home(CARD, AXIS, 0, 100000, 0, 20));
            while (card.Axis_IsHomeOk(CARD, AXIS) == 1)
                Thread.Sleep(10);
            ShowPos("after Axis_Home");

            Console.WriteLine("WriteOutbit output 3 high: " + card.WriteOutbit(CARD, 3, 1, GPO));
            Console.WriteLine("ReadOutBit output 3: " + card.ReadOutBit(CARD, 3, GPO));
            Console.WriteLine("ReadInBit input 1: " + card.ReadInBit(CARD, 1, GPI));

            // Only 4 or 8 axes are accepted, so this returns -1 and logs the refused count.
            Console.WriteLine("OpenCard(0, 6), refused: " + card.OpenCard(CARD, 6));
            card.CloseCard(CARD);
            Console.WriteLine("CloseCard: done");
        }
    }
}
