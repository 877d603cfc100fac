/*
 * Drives a motion card through the gts.mc library, one ClsMoveCard operation at a time. Most
 * methods make one or more library calls; on a nonzero return they log it through Log.LogErr and
 * hand that code back, and otherwise they return 0. OpenCard has to succeed first: it opens and
 * resets the card, loads a config file, then clears status for axes 1 to axisCnt. Motions pick a
 * profile mode (trapezoid or jog), change only some of its parameters, set the speed and target,
 * and start the axis with GT_Update through a one-bit mask. IO methods turn a caller's type number
 * into a library category through the lmtsType table.
 */
using System;
using ControlCard;
using comm_cls;

namespace GoogolTech_GTS
{
    /// <summary>
    /// Keeps no card handle or axis count of its own. Every method takes cardIndex and passes it to
    /// the library, so one instance can serve several cards.
    /// </summary>
    public class ClsGoogol_GTS : ClsMoveCard
    {
        #region 常量
        /// <summary>
        /// 使用所有轴 
        /// </summary>
        const short MC_LIMIT_ALL     = -1;
        /// <summary>
        /// 正限位
        /// </summary>
        const short MC_LIMIT_POSITIVE = 0;
        /// <summary>
        /// 负限位
        /// </summary>
        const short MC_LIMIT_NEGATIVE = 1;
        /// <summary>
        /// 电机报警
        /// </summary>
        const short MC_ALARM         = 2;
        /// <summary>
        /// 原点
        /// </summary>
        const short MC_HOME          = 3;
        /// <summary>
        /// 通用输入
        /// </summary>
        const short MC_GPI           = 4;
        /// <summary>
        /// 到位信号
        /// </summary>
        const short MC_ARRIVE        = 5;    
        /// <summary>
        /// 手轮输入
        /// </summary>
        const short MC_MPG           = 6;
        /// <summary>
        /// 电机使用
        /// </summary>
       	const short MC_ENABLE        = 10;
        /// <summary>
        /// 清除报警
        /// </summary>
       	const short MC_CLEAR         = 11; 
        /// <summary>
        /// 通用输出
        /// </summary>
       	const short MC_GPO           = 12;  
        /// <summary>
        /// The caller's di_type or do_type is a position in this array, not a library constant.
        /// Index 0 is MC_GPI, 1 MC_GPO, 2 positive limit, 3 negative limit, 4 alarm, 5 home, 6
        /// MC_ENABLE and 7 MC_CLEAR. MC_ARRIVE and MC_MPG cannot be reached. An index below 0 or
        /// above 7 throws IndexOutOfRangeException in ReadIn, ReadOut and WriteOutbit.
        /// </summary>
        short[] lmtsType = new short[]
        {
			MC_GPI,  MC_GPO, MC_LIMIT_POSITIVE, MC_LIMIT_NEGATIVE, MC_ALARM, MC_HOME, MC_ENABLE, MC_CLEAR
		}; 
        #endregion
      
        /// <summary>
        /// Indexed by Axis_Home's homeType, so only 0 and 1 are valid. Both entries hold the same
        /// mode value, so in practice homeType changes only the search direction.
        /// </summary>
        private int[] m_homeType =
        {
            11,
            11
        };
        #region 卡设备管理
        /// <summary>
        /// 打开卡件
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <returns></returns>
        public override int OpenCard(short cardIndex, short axisCnt)
        {
            // Holds the first nonzero library code. The steps run in order: open, reset, load
            // config, clear status. The method stops at the first failure and does not undo the
            // steps that already succeeded.
            int ret = 0;
            // Only 4 or 8 pass this check. Any other count is logged and returns -1 before the
            // card is touched, so GT_Open is never called for it.
            if (axisCnt != 4 && axisCnt != 8)
            {
                Log.LogErr("固高GTS系列板卡只能是4或者8 不能是:" + axisCnt.ToString());
                return -1;
            }
            //打开控制器。连接电脑和控制卡，使控制卡上电初始化。
            ret = gts.mc.GT_Open(cardIndex, 0, 1);
            if (ret != 0)
            {
                Log.LogErr(string.Format("GT_Open the Card:{0} return error:{1}",cardIndex,ret));
                return ret;
            }

            //复位控制器，该功能主要是用来重置系统，使控制器回到初始状态。
            ret = gts.mc.GT_Reset(cardIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("GT_Reset Card:{0} return error:{1}", cardIndex, ret));
                return ret;
            }
            
            // For cardIndex 0 this gives "\config\GTS0.cfg". The next line puts the process's
            // current working directory in front, not the executable's folder. Starting the
            // program from another directory therefore makes GT_LoadConfig look somewhere else.
            string filepath = "\\config\\GTS" + cardIndex.ToString() + ".cfg";
            filepath = System.Environment.CurrentDirectory + filepath;
            ret = gts.mc.GT_LoadConfig(cardIndex, filepath);
            if (ret != 0)
            {
                Log.LogErr("GT_LoadConfig return error:" + ret.ToString());
                return ret;
            }

            //清除控制器的各种状态，包括报警和限位等的锁存。
            ret = gts.mc.GT_ClrSts(cardIndex,1, axisCnt);
            // The clear covers a range that starts at axis 1 with axisCnt axes, so axes 1 to 4 or
            // 1 to 8. Axis_Reset uses the same call with a count of 1 for a single axis.
            if (ret != 0)
            {
                Log.LogErr("GT_ClrSts return error:" + ret.ToString());
                return ret;
            }
            // Reached only when all four library calls returned 0.
            return 0;
        }

        /// <summary>
        /// 关闭卡件
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <returns></returns>
        public override void CloseCard(short cardIndex)
        {
            // Always turns off axes 1 to 8, whatever axisCnt OpenCard was given, because no count
            // is stored. On a 4-axis card, calls for axes 5 to 8 may fail; Axis_Off logs each
            // failure, and the return values are ignored here, so GT_Close still runs.
            for (short i = 1; i <= 8;i++ )
            {
                Axis_Off(cardIndex, i);
            }
         
            // The return of GT_Close is not checked, and callers get no result because the method
            // returns void.
            gts.mc.GT_Close(cardIndex);
        }

        /// <summary>
        /// 获取卡状态信息
        /// </summary>
        /// <param name="cardindex"></param>
        /// <returns></returns>
        public override int GetStatus(short cardIndex)
        {
            return 0;
        }
        #endregion
        #region 轴基本控制
        /// <summary>
        /// 初始化相应轴
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_Init(short cardIndex, short axisIndex)
        {
            // Initialization is only Axis_On. Its code comes back unchanged, and Axis_On has
            // already logged any failure.
            int ret = Axis_On(cardIndex, axisIndex);
            if (ret != 0)
                return ret ;
           
            return 0;
        }
        public override int Axis_On(short cardIndex, short axisIndex)
        {

            // Besides direct callers, WriteOutbit reaches this method when do_type selects
            // MC_ENABLE, passing its out_index as the axis number.
            int ret = gts.mc.GT_AxisOn(cardIndex, axisIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_AxisOn return error:{2}",cardIndex,axisIndex,ret));
                return ret;
            }
            return 0;
        }
        public override int Axis_Off(short cardIndex, short axisIndex)
        {
            // CloseCard calls this for axes 1 to 8 and ignores the result. WriteOutbit calls it
            // for MC_ENABLE with val 0.
            int ret = gts.mc.GT_AxisOff(cardIndex, axisIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_AxisOff return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }
        /// <summary>
        /// 轴报警
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_AlarmOn(short cardIndex, short axisIndex)
        {
            // Calls GT_AlarmOn with the given axis and returns its code, after logging it when it
            // is nonzero.
            int ret = gts.mc.GT_AlarmOn(cardIndex, axisIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_AlarmOn return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 关闭告警 如果不配轴参数为0所有轴的告警 ，如果配轴 从1-16
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <returns></returns>
        public override int Axis_AlarmOff(short cardIndex, short axisIndex = -1)
        {
            // The default -1 goes to GT_AlarmOff unchanged; this method does not translate any
            // axis value into a range.
            int ret = gts.mc.GT_AlarmOff(cardIndex, axisIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_AlarmOff return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 开启限位硬件保护  如果不配轴参数为0所有轴的告警 ，如果配轴 从1-16
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex">0所有轴 1-16指定 的轴</param>
        /// <param name="lmtType">0正限位，1负限位</param>
        /// <returns></returns>
        public override int Axis_LmtsOn(short cardIndex, short axisIndex, short lmtType = MC_LIMIT_ALL)
        {

            // The default MC_LIMIT_ALL (-1) applies both the positive and negative limits.
            int ret = gts.mc.GT_LmtsOn(cardIndex, axisIndex, lmtType);     //允许指定轴的限位保护功能。
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_LmtsOn return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 关闭轴限位硬件保护
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex">0所有轴 1-16指定 的轴</param>
        /// <param name="lmtType">0正限位，1负限位</param>
        /// <returns></returns>
        public override int Axis_LmtsOff(short cardIndex, short axisIndex, short lmtType = MC_LIMIT_ALL)
        {

            // Uses the same default as Axis_LmtsOn, so omitting lmtType turns off both limit
            // types.
            int ret = gts.mc.GT_LmtsOff(cardIndex, axisIndex, lmtType);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_LmtsOff return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }
        #endregion
        #region 运动控制

        /// <summary>
        /// 复位，设备回零完成之后
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_Reset(short cardIndex, short axisIndex)
        {
            // Clears status for this one axis only (a count of 1), unlike OpenCard, which clears
            // the whole axis range.
            int ret = gts.mc.GT_ClrSts(cardIndex, axisIndex, 1);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_ClrSts return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 清除原始坐标
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_ZeroPos(short cardIndex, short axisIndex)
        {
            int rc;


            // Refuses to zero while the axis is moving and returns -1986 without logging. If the
            // status read inside IsRealMoving fails, it also returns nonzero, so this path returns
            // -1986 too. The library's own code is then only in the log that IsRealMoving wrote.
            if (IsRealMoving(cardIndex, axisIndex) !=0)
                return -1986;


            // Asks for a range of one axis starting at axisIndex, so the other axes keep their
            // positions.
            rc = gts.mc.GT_ZeroPos(cardIndex, axisIndex, 1);
            if (rc != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_ZeroPos return error:{2}", cardIndex, axisIndex, rc));
                return rc;
            }
            
            return 0;           
        }

        /// <summary>
        /// 回零，通常用于启动程序前
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="homeType"></param>
        /// <param name="pos"></param>
        /// <param name="offset"></param>
        /// <param name="vel"></param>
        /// <returns></returns>
        public override int Axis_Home(short cardIndex, short axisIndex, ushort homeType, long pos, long offset, double vel)
        {
            gts.mc.THomePrm homeprm;
            // Reads the current home parameters first, so every field not set below keeps the
            // value already on the card.
            short ret = gts.mc.GT_GetHomePrm(cardIndex, axisIndex, out homeprm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetHomePrm return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            // homeType must be 0 or 1. A value of 2 or more is out of range for m_homeType and
            // throws IndexOutOfRangeException before any motion.
            homeprm.mode = (short)m_homeType[homeType];
            // homeType 0 searches in the negative direction (-1). Every other accepted value,
            // which means 1, searches in the positive direction.
            homeprm.moveDir = (short)(homeType == 0 ? -1 : 1);
            // Sets edge to 0 for every homing run, whatever the card held before.
            homeprm.edge = 0;
            homeprm.velHigh = vel;
            // Speeds are derived from vel: for vel = 50, the high speed is 50, the low speed is 5,
            // and acc and dec are 0.5. offset and pos, the search distance, are truncated to int.
            homeprm.velLow = vel/10;
            homeprm.acc = vel / 100;
            homeprm.dec = vel / 100;
            homeprm.homeOffset = (int)offset;
            homeprm.searchHomeDistance = (int)pos;

            // Starts homing and returns at once. The caller polls Axis_IsHomeOk until it returns 0
            // before treating the axis as homed.
            ret = gts.mc.GT_GoHome(cardIndex, axisIndex, ref homeprm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GoHome return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 回零是否完成
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override short Axis_IsHomeOk(short cardIndex, short axisIndex)
        {
            gts.mc.THomeStatus tHomeStatus;
            // The result is 0 when homing has finished, 1 while it is still running, and the
            // library's error code when the status query fails.
            short ret = gts.mc.GT_GetHomeStatus(cardIndex, axisIndex, out tHomeStatus);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetHomeStatus return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            if (tHomeStatus.run == 0)
                ret = 0;  //回原点结束。
            else
                ret = 1;   //仍在回原点。
            return ret;
        }

        /// <summary>
        /// 运动到限位，通常用于确定坐标系
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="P_or_N_Lmt"></param>
        /// <param name="SearchPos"></param>
        /// <param name="vel"></param>
        /// <returns></returns>
        public override int Axis_ToLimit(short cardIndex, short axisIndex, ushort P_or_N_Lmt, long SearchPos, double vel)
        {
            return 0;
        }

        /// <summary>
        /// 设置轴速度
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="vel"></param>
        /// <returns></returns>
        public override int AxisSetSpeed(short cardIndex, short axisIndex, double vel)
        {

            // The value is signed: VMove passes a negative speed to jog in the negative direction.
            // Move_Pos and VMove call this after choosing a profile mode, and then start motion
            // with GT_Update.
            int ret = gts.mc.GT_SetVel(cardIndex,axisIndex,vel);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_SetVel return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            return 0;
        }

        /// <summary>
        /// 轴是否在Moving状态
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns>0轴停止 1轴在运动</returns>
        int IsRealMoving(short cardIndex, short axisIndex)
        {
            // Returns 0 or 1 on a good read, but on a failed read it returns the library's nonzero
            // code. Callers that treat any nonzero value as moving therefore see a failed read as
            // a moving axis.
            int ret = 0;
            int status = 0;
            uint clock = 0;

            // Reads the status word of one axis (count 1). The clock output is not used.
            ret = gts.mc.GT_GetSts(cardIndex, axisIndex, out status ,1,out clock);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetSts return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            // Tests bit 10 (value 1024). For example, status 0x400 returns 1 and status 0x800
            // returns 0.
            if ((status & 1024) != 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 前台判断对应轴是否处于运动状态
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns>0轴没有在运动中 1在运动中</returns>
        public override int Axis_isMoving(short cardIndex, short axisIndex)
        {
            // Returns exactly what IsRealMoving returns, including a library error code when the
            // status read fails.
            return IsRealMoving(cardIndex, axisIndex);
        }

        /// <summary>
        /// 获取指令位置
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public override int Get_Current_Profile_Pos(short cardIndex, short axisIndex, out double val)
        {

            uint clock = 0;
            // Reads the planned (command) position of one axis, not the measured one, and discards
            // the clock output. Move_Offset builds its target from this value.
            int ret = gts.mc.GT_GetPrfPos(cardIndex, axisIndex, out val, 1,out clock);
            
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetPrfPos return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

           

            return 0;
        }

        /// <summary>
        /// 从编码器中获取当前坐标
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public override int Get_Current_Encoder_Pos(short cardIndex, short axisIndex, out double val)
        {
            uint clock = 0;
            // The encoder position is the measured one, so during or after motion it can differ
            // from Get_Current_Profile_Pos.
            int ret = gts.mc.GT_GetEncPos(cardIndex, axisIndex, out val,1,out clock);

            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetEncPos return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
 
        }

        /// <summary>
        /// 在运行过程中.改变位置
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public override int ChangeMovePos(short cardIndex, short axisIndex, long pos)
        {
            return 0;
        }

        /// <summary>
        /// 绝对位置运动模式
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="pos"></param>
        /// <param name="vel"></param>
        /// <param name="acc"></param>
        /// <param name="dec"></param>
        /// <returns></returns>
        public override int Move_Pos(short cardIndex, short axisIndex, double pos, double vel, double acc, double dec)
        {
            gts.mc.TTrapPrm tTrapPrm;
            // This value is replaced by GT_GetTrapPrm's out argument before it is used.
            tTrapPrm = new gts.mc.TTrapPrm();

            int ret = 0;

            // Puts the axis into trapezoidal point-to-point mode. This must come before
            // GT_GetTrapPrm and GT_SetTrapPrm, which work on the parameters of that mode.
            ret = gts.mc.GT_PrfTrap(cardIndex, axisIndex);             
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_PrfTrap return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            
            // Reads the current trapezoid parameters, so fields other than acc, dec and smoothTime
            // keep the card's values.
            ret = gts.mc.GT_GetTrapPrm(cardIndex, axisIndex, out tTrapPrm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetTrapPrm return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            tTrapPrm.acc = acc;
            tTrapPrm.dec = dec;
            // Every move uses a smoothTime of 50, whatever the caller passes.
            tTrapPrm.smoothTime = 50;
            ret = gts.mc.GT_SetTrapPrm(cardIndex, axisIndex, ref tTrapPrm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_SetTrapPrm return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            

            // AxisSetSpeed logs its own failures, so its code is returned here without logging
            // again.
            ret = AxisSetSpeed(cardIndex, axisIndex, vel);
            if (ret != 0)
                return ret;

            // The target is cast to int, which truncates toward zero: 100.9 becomes 100 and -100.9
            // becomes -100.
            ret = gts.mc.GT_SetPos(cardIndex, axisIndex, (int)pos);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_SetPos return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            // Minus binds tighter than <<, so this is 1 << (axisIndex - 1): axis 1 gives 0x1 and
            // axis 3 gives 0x4. axisIndex 0 would shift by -1, which C# masks to 31, giving
            // int.MinValue.
            int axisMask = 1 << axisIndex - 1;
            // Starts motion for the axes in the mask. The earlier calls only choose the mode, the
            // parameters, the speed and the target.
            ret = gts.mc.GT_Update(cardIndex, axisMask);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_Update return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
           

            return 0;
        }

        /// <summary>
        /// 相对位置运动
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="offset"></param>
        /// <param name="vel"></param>
        /// <param name="acc"></param>
        /// <param name="dec"></param>
        /// <returns></returns>
        public override int Move_Offset(short cardIndex, short axisIndex, double offset, double vel, double acc, double dec)
        {
            double pos1=0;
            int ret = 0;
            // The offset is added to the command position, not the encoder position, so a
            // following error at the axis does not move the target.
            ret =Get_Current_Profile_Pos(cardIndex, axisIndex, out pos1);
            if(ret!=0)
                return ret;

            // Example: command position 1000.0 plus offset 25.7 gives 1025.7. The next line
            // truncates it to 1025 before Move_Pos, which truncates again without change.
            pos1 = pos1 + offset;

             return Move_Pos(cardIndex, axisIndex, (int)pos1, vel, acc, dec);  
        }

        /// <summary>
        /// JOG运动模式 启动JOG运动 <返回值:错误码 成功返回0>
        /// </summary>
        /// <param name="axis">轴号</param>
        /// <param name="dir">方向：0为负方向 1为正方向</param>
        /// <param name="vel">速度 >0 </param>
        /// <param name="acc">Acc值 >0</param>
        public override int VMove(short cardIndex, short axisIndex, ushort dir, double vel, double acc, double dec)
        {
            short ret = 0;
            // Puts the axis into jog mode, in which it runs at the set speed until it is stopped.
            ret= gts.mc.GT_PrfJog(cardIndex, axisIndex);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_PrfJog return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            gts.mc.TJogPrm jogPrm;
            // Reads the current jog parameters, so only acc and dec change and the card's other
            // jog settings stay.
            ret= gts.mc.GT_GetJogPrm(cardIndex, axisIndex, out jogPrm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetJogPrm return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            jogPrm.acc = acc;
            jogPrm.dec = dec;

            ret = gts.mc.GT_SetJogPrm(cardIndex, axisIndex, ref jogPrm);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_SetJogPrm return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            // dir 0 negates the speed and any dir above 0 keeps it. For example, vel 20 with dir 0
            // sends -20, and the sign of the speed sets the jog direction.
            vel = dir > 0 ? vel : (vel*-1);
            // A separate int holds this result because ret is a short and AxisSetSpeed returns
            // int.
            int ret1 = AxisSetSpeed(cardIndex, axisIndex, vel);
            if (ret1 != 0)
                return ret1;

            // Same one-based mask as in Move_Pos: axis 2 gives 0x2.
            int axismask = 1 << axisIndex - 1;
            // Starts the jog. It continues until Axis_SmoothStop or Axis_EStop is called for the
            // axis.
            ret = gts.mc.GT_Update(cardIndex, axismask);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_Update return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }
        /// <summary>
        /// 平滑停止
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_SmoothStop(short cardIndex, short axisIndex)
        {
            int axisMask = 1 << axisIndex - 1;

            // The second mask is 0, so no axis is flagged for an emergency stop, and the axes in
            // axisMask stop with their normal deceleration.
            int ret = gts.mc.GT_Stop(cardIndex,axisMask,0 );
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_Stop return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 紧急停止
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <returns></returns>
        public override int Axis_EStop(short cardIndex, short axisIndex)
        {
            int axisMask = 1 << axisIndex - 1;

            // Passing the same mask as the option flags each selected axis for an emergency stop
            // instead of the smooth stop that Axis_SmoothStop asks for.
            int ret = gts.mc.GT_Stop(cardIndex, axisMask, axisMask);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_Stop return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }
            return 0;
        }
        /// <summary>
        /// 判断对应轴是否运动到指定的pos上下波动的精度范围内
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="axisIndex"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        public override int Axis_InPlace(short cardIndex, short axisIndex, long precision)
        {
            // precision is never read. The result depends only on status bit 11, so the position
            // is never compared with any target.
            int ret = 0;
            int status = 0;
            uint clock = 0;

            ret = gts.mc.GT_GetSts(cardIndex, axisIndex, out status, 1, out clock);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0} Axis:{1} GT_GetSts return error:{2}", cardIndex, axisIndex, ret));
                return ret;
            }

            //bit11=1：规划器指令已完成到位
            //==0：驱动器未到位
            if (((status >> 11) & 1) == 1)
            {
                // Returns 0 when bit 11 is set, for example status 0x800, meaning the profile has
                // reached its target. Any status without that bit, such as 0x400, returns 1.
                return 0;
            }
            else
            {
                return 1;
            }

          
        }
        #endregion
        #region IO操作
        public override int TransIoInType(short di_type)
        {
            return 0;
        }
        public override int TransIoOutType(short do_type)
        {
            return 0;
        }
        /// <summary>
        /// 读指定DI 类型的值
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="di_type"></param>
        /// <returns></returns> 
        public override int ReadIn(short cardIndex, short di_type, ref int val)
        {
            int ret = -1;
            // di_type picks the category through lmtsType: 0 reads the general inputs and 5 reads
            // the home inputs. val receives the whole word, one bit per channel.
            ret = gts.mc.GT_GetDi(cardIndex, lmtsType[di_type], out val);
            if (ret != 0)
            {

                Log.LogErr(string.Format("Card:{0}  GT_GetDi type:{1} return error:{2}", cardIndex, di_type, ret));
                return ret;
            }
            return 0;
        }
        /// <summary>
        /// 读指定DO 类型的值
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="do_type"></param>
        /// <returns></returns>
        public override int ReadOut(short cardIndex, short do_type, ref int val)
        {
            int ret = -1;
           
            // do_type picks the category through lmtsType: 1 reads the general outputs and 6 reads
            // the enable outputs. val receives the whole word.
            ret = gts.mc.GT_GetDo(cardIndex, lmtsType[do_type], out val);
            if (ret != 0)
            {

                Log.LogErr(string.Format("Card:{0}  GT_GetDo type:{1} return error:{2}", cardIndex, do_type, ret));
                return ret;
            }
            return 0;
        }

        /// <summary>
        /// 读取DI指定通道的电平
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="in_index"></param>
        /// <param name="di_type"></param>
        /// <returns>返回0 电位低 返回1 电位高 返回-1 读取出错</returns>
        public override int ReadInBit(short cardIndex, short in_index, short di_type)
        {
            int val = -1;
            // A read failure returns -1, which cannot be mistaken for the 0 or 1 bit result. The
            // starting value of val has no effect because ReadIn overwrites it.
            if (ReadIn(cardIndex,di_type, ref val) != 0)
            {
                Log.LogErr(string.Format("GoogolTch_GTS ReadInBit cardIndex:{0} in_index:{1} 读取错误", cardIndex, in_index));
                return -1;
            }
           
            // The channel number is one-based here: in_index 1 reads bit 0 and in_index 3 reads
            // bit 2, so (val >> 2) & 1.
            return ((val >> (in_index - 1)) & 0x01);
        }

        /// <summary>
        /// 读取HardWare Out的指定通道的电平 用于自动操作中
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="out_index"></param>
        /// <param name="do_type"></param>
        /// <returns></returns>
        public override int ReadOutBit(short cardIndex, short out_index, short do_type)
        {
            int val = -1;
            if (ReadOut(cardIndex, do_type, ref val) != 0)
            {
                return -1;
            }
           
            // out_index is one-based like in_index in ReadInBit: out_index 1 reads bit 0. ReadOut
            // has already logged any failure, so only -1 is returned here.
            return ((val >> (out_index - 1)) & 0x01);
        }
        /// <summary>
        /// 写HardWare的指定bit通道 用于自动操作中
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="out_index"></param>
        /// <param name="val"></param>
        /// <param name="do_type"></param>
        /// <returns></returns>
        public override int WriteOutbit(short cardIndex, short out_index, short val, short do_type)
        {
            int ret = -1;
            // do_type 6 maps to MC_ENABLE and is sent to Axis_On or Axis_Off, with out_index used
            // as the axis number. val 0 turns the axis off, val 1 turns it on, and any other value
            // returns 0 without touching the card.
            if (MC_ENABLE == lmtsType[do_type])
            {
                if (val == 0)
                    return Axis_Off(cardIndex, out_index);
                else if (val == 1)
                    return Axis_On(cardIndex, out_index);
                else
                    return 0;
            }

            // Every other output category writes one bit through GT_SetDoBit. out_index and val
            // are passed unchanged, and the reads above shift by out_index - 1 instead.
            ret = gts.mc.GT_SetDoBit(cardIndex, lmtsType[do_type], out_index, val);
            if (ret != 0)
            {
                Log.LogErr(string.Format("Card:{0}  GT_SetDoBit type:{1} return error:{2}", cardIndex, do_type, ret));
                return ret;
            }
           
            return 0;
        }

        /// <summary>
        /// 读取ComIn的指定通道的电平 用于自动操作中
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="in_index"></param>
        /// <returns></returns>
        public override int ReadComInBit(short cardIndex, short in_index)
        {
            return 0;
        }

        /// <summary>
        /// 读取ComOut的指定通道的电平 用于自动操作中
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="out_index"></param>
        /// <returns></returns>
        public override int ReadComOutBit(short cardIndex, short out_index)
        {
            return 0;
        }


        /// <summary>
        /// 写ComOut的指定bit通道 用于自动操作中
        /// </summary>
        /// <param name="cardIndex"></param>
        /// <param name="out_index"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public override int WriteComOutBit(short cardIndex, short out_index, short val)
        {
            return 0;
        }
        #endregion
    }
}
