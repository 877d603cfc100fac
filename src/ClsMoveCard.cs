/*
 * Declares the card-neutral interface that programs and tests hold, leaving every card call to a
 * driver subclass. Each member takes the card index first, and most return an int status where 0
 * is success. Axis numbers and IO channels are one-based, as the tests use them. A card must be
 * opened with OpenCard before the other calls succeed, and it is released with CloseCard. IO calls
 * take an index into the driver's IO type table rather than the card's own type number.
 */
namespace ControlCard
{
    /// <summary>
    /// Card-neutral motion card: each card driver implements these members.
    /// </summary>
    public abstract class ClsMoveCard
    {
        /// <summary>
        /// The tests see 4 and 8 accepted and 6 refused with -1.
        /// </summary>
        public abstract int OpenCard(short cardIndex, short axisCnt);
        public abstract void CloseCard(short cardIndex);
        public abstract int GetStatus(short cardIndex);
        public abstract int Axis_Init(short cardIndex, short axisIndex);
        public abstract int Axis_On(short cardIndex, short axisIndex);
        public abstract int Axis_Off(short cardIndex, short axisIndex);
        public abstract int Axis_AlarmOn(short cardIndex, short axisIndex);
        public abstract int Axis_AlarmOff(short cardIndex, short axisIndex = -1);
        public abstract int Axis_LmtsOn(short cardIndex, short axisIndex, short lmtType = -1);
        public abstract int Axis_LmtsOff(short cardIndex, short axisIndex, short lmtType = -1);
        public abstract int Axis_Reset(short cardIndex, short axisIndex);
        /// <summary>
        /// The tests expect -1986 for an axis that is still moving.
        /// </summary>
        public abstract int Axis_ZeroPos(short cardIndex, short axisIndex);
        /// <summary>
        /// homeType 0 searches negative and 1 positive, and other values throw. pos becomes the
        /// search distance, offset the home offset, and vel the fast speed, with the slow speed a
        /// tenth of it (50 gives 5).
        /// </summary>
        public abstract int Axis_Home(short cardIndex, short axisIndex, ushort homeType, long pos, long offset, double vel);
        /// <summary>
        /// Gives 1 while the home search is still running and 0 once it has ended.
        /// </summary>
        public abstract short Axis_IsHomeOk(short cardIndex, short axisIndex);
        public abstract int Axis_ToLimit(short cardIndex, short axisIndex, ushort P_or_N_Lmt, long SearchPos, double vel);
        public abstract int AxisSetSpeed(short cardIndex, short axisIndex, double vel);
        public abstract int Axis_isMoving(short cardIndex, short axisIndex);
        public abstract int Get_Current_Profile_Pos(short cardIndex, short axisIndex, out double val);
        public abstract int Get_Current_Encoder_Pos(short cardIndex, short axisIndex, out double val);
        public abstract int ChangeMovePos(short cardIndex, short axisIndex, long pos);
        /// <summary>
        /// pos is truncated to whole counts, so 100.9 gives 100.
        /// </summary>
        public abstract int Move_Pos(short cardIndex, short axisIndex, double pos, double vel, double acc, double dec);
        /// <summary>
        /// Adds offset to the profile position, then truncates: 100 - 30.5 = 69.5 gives 69.
        /// </summary>
        public abstract int Move_Offset(short cardIndex, short axisIndex, double offset, double vel, double acc, double dec);
        /// <summary>
        /// dir 1 runs positive and dir 0 runs negative, until a stop call.
        /// </summary>
        public abstract int VMove(short cardIndex, short axisIndex, ushort dir, double vel, double acc, double dec);
        public abstract int Axis_SmoothStop(short cardIndex, short axisIndex);
        public abstract int Axis_EStop(short cardIndex, short axisIndex);
        /// <summary>
        /// Gives 0 when the axis has settled within precision and 1 while it is still moving.
        /// </summary>
        public abstract int Axis_InPlace(short cardIndex, short axisIndex, long precision);
        public abstract int TransIoInType(short di_type);
        public abstract int TransIoOutType(short do_type);
        public abstract int ReadIn(short cardIndex, short di_type, ref int val);
        public abstract int ReadOut(short cardIndex, short do_type, ref int val);
        /// <summary>
        /// in_index is one-based: channel 3 reads bit 2 of the input word.
        /// </summary>
        public abstract int ReadInBit(short cardIndex, short in_index, short di_type);
        public abstract int ReadOutBit(short cardIndex, short out_index, short do_type);
        public abstract int WriteOutbit(short cardIndex, short out_index, short val, short do_type);
        public abstract int ReadComInBit(short cardIndex, short in_index);
        public abstract int ReadComOutBit(short cardIndex, short out_index);
        public abstract int WriteComOutBit(short cardIndex, short out_index, short val);
    }
}
