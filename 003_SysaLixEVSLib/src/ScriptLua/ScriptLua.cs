/*
 * Bridges a native Lua engine DLL and the EVS data layer. ExecuteScript hands a script to the
 * native engine under a pooled instance id, and the engine calls back into LuaExecuteAfterCommand
 * whenever the script uses one of its host commands. The static constructor reads the engine's
 * supported function names and, through reflection, gathers the private static methods named
 * Command_<name>, reporting any supported name that has no such method. Each callback dispatches
 * to the matching Command_ method. That method reads a variable from EVS data, or writes a value
 * to it, using the data key that ExecuteScript mapped to the instance id for the length of the
 * run. Ids come from a locked pool, so runs in parallel use different ids and therefore different
 * data keys, and command messages surface through the MessageArrived event or the log.
 */
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.Message;
using SysaLix.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SysaLix.EVSLib.ScriptLua
{
    public class ScriptLua
    {
        private int _id;
        /// <summary>
        /// Lua支持的函数列表
        /// </summary>
        private static List<string> SupportedFunctions = new List<string>();
        /// <summary>
        /// Lua类实例列表
        /// </summary>
        private static ConcurrentDictionary<int, ScriptLua> Instances = new ConcurrentDictionary<int, ScriptLua>();
        /// <summary>
        /// 线程同步使用的lua实例唯一id
        /// </summary>
        private static int _globalId = 0;
        /// <summary>
        /// lua实例唯一id存放的list
        /// </summary>
        private static List<int> lstIDs = new List<int>();
        /// <summary>
        /// lua id存放的list的线程同步对象
        /// </summary>
        private static Object Locker = new object();
        /// <summary>
        /// ScriptLua C++源码中调用命令的层面上实现方法的地址
        /// </summary>
        private static GCHandle _gchCommand;
        /// <summary>
        /// lua实例id对应的执行该lua脚本的系统中数据的key
        /// <para> 各个id对应的key不同，不会出现同一时刻的竞争</para>
        /// </summary>
        private static ConcurrentDictionary<int, string> _evsDataMap = new ConcurrentDictionary<int, string>();
        /// <summary>
        /// 方法命名规范
        /// </summary>
        private const string LuaCommandMethodNamePrefix = "Command_";
        /// <summary>
        /// lua命令对应的具体实现方法缓存
        /// </summary>
        private static ConcurrentDictionary<string, MethodInfo> _evsLuaCommandMethods = new ConcurrentDictionary<string, MethodInfo>();

        [DllImport("ntdll.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr memcpy(IntPtr dest, IntPtr src, uint size);

        /// <summary>
        /// The native side passes the instance id, a pointer to the command name, a pointer to a
        /// buffer that brings the command's ANSI parameter in and receives any result, and that
        /// buffer's capacity in bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]//回调方法需要和C++声明为相同的调用方式
        public delegate void CommandHandler(int nId, IntPtr szCommand, IntPtr szRtBuff, int nBuffLen);

        /// <summary>
        /// Runs once before first use and fills SupportedFunctions from the DLL first, because
        /// InitCommandMethod compares against that list and would report nothing missing if it were
        /// still empty.
        /// </summary>
        static ScriptLua()
        {
            // If LuaEVSDll.dll fails to load here, every later use of the class surfaces it as a
            // TypeInitializationException.
            int nCnt = GetFunctionNum();

            for (int i = 0; i < nCnt; ++i)
            {
                IntPtr pcStr = GetFunctionName(i);
                // Each name is read as an ANSI C string from memory owned by the DLL and turned
                // into a managed string; the pointer itself is not freed here.
                SupportedFunctions.Add(Marshal.PtrToStringAnsi(pcStr));
            }

            //初始化Command方法
            InitCommandMethod();
        }

        #region lua引擎dll
        [DllImport("LuaEVSDll.dll", EntryPoint = "getFunctionNum", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 GetFunctionNum();
        [DllImport("LuaEVSDll.dll", EntryPoint = "getFunctionName", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetFunctionName(int pos);
        // bool executeScript(char* szScript, char* puchBuff, int nBuffLen);
        [DllImport("LuaEVSDll.dll", EntryPoint = "executeScript", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool executeScriptDll(int nLuaid, IntPtr szScript, IntPtr puchBuff, int nBuffLen);
        // void registerCommandCallBack(CommandHandler fnCb);
        [DllImport("LuaEVSDll.dll", EntryPoint = "registerCommandCallBack", CallingConvention = CallingConvention.Cdecl)]
        private static extern void RegisterCommandCallBackDll([Out, MarshalAs(UnmanagedType.FunctionPtr)] CommandHandler fnCb);

        #endregion lua引擎dll

        #region 类

        public static string LastError { get; private set; }
        #endregion

        /// <summary>
        /// Each instance that is created registers LuaExecuteAfterCommand with the DLL; the
        /// callback is static, so every registration points at the same method whichever instance
        /// made it.
        /// </summary>
        private ScriptLua(int id)
        {
            _id = id;
            CommandHandler commandHost = LuaExecuteAfterCommand;
            // The GCHandle keeps the delegate object reachable so the garbage collector does not
            // reclaim it while native code holds the function pointer.
            _gchCommand = GCHandle.Alloc(commandHost);
            GC.Collect();
            RegisterCommandCallBackDll(commandHost);
        }

        /// <summary>
        /// Returns the cached instance for an id, or creates and caches one; within this class it
        /// is called from RequestId, under Locker, and from the callback.
        /// </summary>
        public static ScriptLua GetInstance(int id)
        {
            if (!Instances.TryGetValue(id, out ScriptLua instance))
            {
                instance = new ScriptLua(id);
                Instances.TryAdd(id, instance);
            }
            return instance;
        }
        /// <summary>
        /// Takes an id from the free pool and grows the pool by one when it is empty. Example: with
        /// the pool empty and _globalId at 0, id 0 is made, its instance built, added to the pool
        /// and taken back out, leaving _globalId at 1; once ReleaseIns(0) returns it, the next call
        /// reuses 0 instead of making 1.
        /// </summary>
        private static int RequestId()
        {
            int id;
            lock (Locker)
            {
                // The instance is created before the id is handed out, so the callback finds a
                // cached instance for any id a script runs under.
                if (lstIDs.Count == 0)
                {
                    id = _globalId++;
                    ScriptLua.GetInstance(id);
                    lstIDs.Add(id);
                }
                // Ids are taken from the front and returned to the back, so released ids are
                // reused in the order they were released.
                id = lstIDs[0];
                lstIDs.RemoveAt(0);
            }
            return id;
        }
        /// <summary>
        /// Returns an id to the pool; each id taken from RequestId has to come back exactly once so
        /// the pool neither loses it nor holds it twice.
        /// </summary>
        private static void ReleaseIns(int id)
        {
            lock (Locker)
            {
                lstIDs.Add(id);
            }
        }

        /// <summary>
        /// Runs strCfgStr as a Lua script in the native engine and returns the engine's boolean
        /// result, with the text the engine leaves in the 10240-byte return buffer placed in
        /// strMsg. evsDataId selects the EVS data that InputVariable and the Output commands read
        /// and write during this run.
        /// </summary>
        public static bool ExecuteScript(string evsDataId, string strCfgStr, ref string strMsg)
        {
            // The buffer is unmanaged because the native engine writes into it; the same 10240 is
            // passed as its capacity on the native call below, and the two numbers must stay
            // equal.
            IntPtr pRTbuff = Marshal.AllocHGlobal(10240);
            // The script goes over as a NUL-terminated string in the system ANSI code page, so
            // characters that code page cannot represent do not survive the trip.
            IntPtr pCfg = Marshal.StringToHGlobalAnsi(strCfgStr);
            int nID = RequestId();

            // The mapping has to exist before the native call, because the callbacks look up the
            // data key by this id.
            _evsDataMap.TryAdd(nID, evsDataId);

            bool bRet = executeScriptDll(nID, pCfg, pRTbuff, 10240);

            // The message is read before the buffer is freed; it ends at the first zero byte in
            // the buffer.
            strMsg = Marshal.PtrToStringAnsi(pRTbuff);
            Marshal.FreeHGlobal(pCfg);
            Marshal.FreeHGlobal(pRTbuff);

            // The data key is removed before the id goes back to the pool, so the next run that
            // takes the id can map its own key.
            _evsDataMap.TryRemove(nID, out evsDataId);

            ReleaseIns(nID);

            return bRet;
        }

        //Lua回调函数执行后调用该方法返回结果
        private static void LuaExecuteAfterCommand(int instanceId, IntPtr szCommand, IntPtr szRtBuff, int nBuffLen)
        {
            // These are declared before the try so the catch can log whichever of the data key,
            // command and parameter were read before a failure.
            string strEvsDataId = string.Empty;
            string strCmd = string.Empty;
            string strParameter = string.Empty;
            try
            {
                // GetInstance is used rather than a plain lookup, so an id with no cached instance
                // still gets one to report messages through.
                ScriptLua ins = ScriptLua.GetInstance(instanceId);
                // If the id has no mapping, the data key stays null and the Command_ methods
                // receive that null.
                _evsDataMap.TryGetValue(instanceId, out strEvsDataId);
                strCmd = Marshal.PtrToStringAnsi(szCommand) ?? string.Empty;
                // The same buffer brings the parameter in, and commands such as InputVariable
                // overwrite it with their result, so the parameter is copied out first.
                strParameter = Marshal.PtrToStringAnsi(szRtBuff);

                // Command "OutputBool" maps to method Command_OutputBool; an unknown command
                // returns null after FindCommandMethod has posted its own tooltip.
                MethodInfo mi = FindCommandMethod(strCmd);
                if (mi != null)
                {
                    // Arguments are passed by position and must match the shared six-parameter
                    // Command_ signature: command, parameter, instance, data key, buffer and
                    // capacity. A method with another signature makes Invoke throw, and the catch
                    // below logs it.
                    mi.Invoke(null, new object[] { strCmd, strParameter, ins, strEvsDataId, szRtBuff, nBuffLen });
                }
                else
                {
                    ins.OnMessageArrived("不支持命令：" + strCmd);
                }
            }
            catch (Exception ex)
            {
                // An exception thrown inside a command arrives wrapped in
                // TargetInvocationException and is logged here rather than leaving the callback
                // into native code.
                LoggerHelper.Error(strEvsDataId + " Lua脚本执行出错," + strCmd + "  " + strParameter, ex);
            }
        }

        #region EVS Lua 命令对应的方法

        /// <summary>
        /// 初始化LuaCommand对应的方法
        /// </summary>
        private static void InitCommandMethod()
        {
            // Only non-public static methods are scanned, so a Command_ method that is made public
            // or turned into an instance method would not be found.
            MethodInfo[] mis = typeof(ScriptLua).GetMethods(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.IgnoreCase);
            foreach (MethodInfo mi in mis)
            {
                if (mi.Name.StartsWith(LuaCommandMethodNamePrefix))
                {
                    _evsLuaCommandMethods.TryAdd(mi.Name, mi);
                }
            }
            // The prefix is stripped to compare with the engine's names; for example,
            // Command_OutputFloat becomes OutputFloat.
            IEnumerable<string> methodNames = _evsLuaCommandMethods.Keys.Select(x => x.Replace(LuaCommandMethodNamePrefix, ""));

            // Only names the engine supports without a matching method are reported; extra
            // Command_ methods are ignored.
            IEnumerable<string> diff = SupportedFunctions.Except(methodNames);
            if (diff.Any())
            {
                // LastError keeps only the most recent problem, and FindCommandMethod overwrites
                // it later.
                LastError = $"Lua SDK Implement Error, Not Implement Function Names:{EVSCore.Common.SystemExtension.Join(diff, '|')}";
                MessageCenter.Instance.Error(LastError, MessageMode.ToolTip);
                LoggerHelper.Error(LastError, null);
            }
        }

        private static MethodInfo FindCommandMethod(string command)
        {
            // The lookup uses the full method name and is case-sensitive, because the cache is a
            // string dictionary with the default comparer.
            string methodName = $"{LuaCommandMethodNamePrefix}{command}";

            if (!_evsLuaCommandMethods.TryGetValue(methodName, out MethodInfo mi))
            {
                LastError = $"无效的Lua Function:{methodName}";
                MessageCenter.Instance.Error(LastError, MessageMode.ToolTip);
            }

            return mi;
        }

        /// <summary>
        /// 获取LUA代码中指定路径变量的值，以"值:类型"的形式写入返回缓冲
        /// </summary>
        /// <param name="luaCommand">LUA命令</param>
        /// <param name="luaParam">变量路径</param>
        /// <param name="luaInstance">实例</param>
        /// <param name="luaEvsDataKey">取到属性的EVS账数据的ID调用该方法前必须实现赋值</param>
        /// <param name="szRtBuff">返回值目标地址</param>
        /// <param name="nBuffLen">返回值长度</param>
        private static unsafe void Command_InputVariable(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            string strPointerRt;
            string strItemName;
            // A path must begin with T, CCD or $; otherwise a zero byte is written at the start of
            // the buffer so it holds an empty string, and a message is posted.
            if (string.IsNullOrEmpty(luaParam) || (!luaParam.StartsWith("T") && !luaParam.StartsWith("CCD") && !luaParam.StartsWith("$")))
            {
                byte* end = (byte*)szRtBuff.ToPointer();
                *end = (byte)0;
                strPointerRt = "节点路径必须以\"T\"或\"CCD\"开头";
                luaInstance.OnMessageArrived(strPointerRt);
                return;
            }
            // Only the text before the first colon is the path; for example, "T1.Count:x" gives
            // "T1.Count".
            strItemName = luaParam.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0];

            EVSMathLuaData matlabData = EVSDataMgr.GetLuaNode(strItemName, luaEvsDataKey);
            // A missing node and a node whose Value is null are treated the same way.
            if (matlabData?.Value == null)
            {
                byte* end = (byte*)szRtBuff.ToPointer();
                *end = (byte)0;

                strPointerRt = $"数值计算Lua脚本{luaCommand}出错，Sequence：{luaEvsDataKey}，变量：{strItemName} 不存在";

                luaInstance.OnMessageArrived(strPointerRt);
                return;
            }

            object val = matlabData.Value;

            // The type is matched by the end of its full name; for example, System.Int32 ends with
            // Int32. Int64 values are also sent with the Int32 tag.
            string strType = val.GetType().ToString();
            string strPointerData = string.Empty;
            // The result has the form "value:Type"; for example, an Int32 of 42 becomes "42:Int32"
            // and true becomes "true:Boolean".
            if (strType.EndsWith("String"))
            {
                strPointerData = val as string;
                strPointerData += ":String";
            }
            else if (strType.EndsWith("Int64"))
            {
                var vi64 = (Int64)val;
                strPointerData = vi64.ToString();
                strPointerData += ":Int32";
            }
            else if (strType.EndsWith("Int32"))
            {
                var vi = (Int32)val;
                strPointerData = vi.ToString();
                strPointerData += ":Int32";
            }
            else if (strType.EndsWith("Int16"))
            {
                var vi = (Int16)val;
                strPointerData = vi.ToString();
                strPointerData += ":Int16";
            }
            else if (strType.EndsWith("Boolean"))
            {
                strPointerData = (bool)val ? "true" : "false";
                strPointerData += ":Boolean";
            }
            else if (strType.EndsWith("Single"))
            {
                var vf = EVSCore.Common.SystemExtension.ParseFloat(val, 0);
                strPointerData = vf.ToString();
                strPointerData += ":Single";
            }
            else if (strType.EndsWith("Double"))
            {
                var vf = EVSCore.Common.SystemExtension.ParseDouble(val, 0);
                strPointerData = vf.ToString();
                strPointerData += ":Double";
            }
            else
            {
                // An unlisted type posts a message and leaves strPointerData empty, so the code
                // below writes an empty string into the buffer.
                luaInstance.OnMessageArrived("指定路径：" + luaParam + "中的变量类型为" + strType + "，不在string，Int32，Int16，Boolean，Single，Double中");
            }

            //发送实际数据
            if (nBuffLen <= 0)
            {
                // With a capacity of zero or less nothing is written, not even the terminator.
                return;
            }
            byte[] rtBytes = Encoding.Default.GetBytes(strPointerData);
            int nTailPos = rtBytes.Length;
            // The result is cut short to leave room for the terminator: with nBuffLen 10 and 12
            // encoded bytes, 9 bytes are copied and byte 9 is set to zero. The cut can split a
            // multi-byte character.
            if (nTailPos >= nBuffLen)
            {
                nTailPos = nBuffLen - 1;
            }
            if (nTailPos > 0)
            {
                Marshal.Copy(rtBytes, 0, szRtBuff, nTailPos);
            }
            // The terminator is written even when nothing was copied, so an empty result still
            // leaves a valid empty string.
            byte* pN = (byte*)szRtBuff.ToPointer();
            pN[nTailPos] = (byte)0;
        }

        /// <summary>
        /// 输出字符串变量Lua命令格式：OutputtString("Outputer1.OutLighter","str123")
        /// <para>Command_OutputString(3, "Outputer1.OutLighter:str123")</para>
        /// </summary>
        /// <param name="luaCommand">命令头</param>
        /// <param name="luaParam">参数，根据该参数找到对应输出结点并设置相应值</param>
        private static void Command_OutputString(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            // Leading and trailing whitespace is trimmed from the value; a value that contains a
            // colon fails the two-part check in BeforeOutput.
            if (BeforeOutput(luaCommand, luaParam, luaInstance, luaEvsDataKey, szRtBuff, out string strItemName, out string strOutputValue, out _))
            {
                var data = strOutputValue.Trim();
                AfterOutput(strItemName, data, luaInstance, luaEvsDataKey);
            }
        }

        /// <summary>
        /// 输出BOOL变量Lua命令格式：OutputBool("Outputer1.OutLighter",0|false<不区分大小写>)
        /// <para>Command_OutputBool(3, "Outputer1.OutLighter:0")</para>
        /// </summary>
        /// <param name="luaCommand">命令头</param>
        /// <param name="luaParam">参数，根据该参数找到对应输出结点并设置相应值</param>
        private static void Command_OutputBool(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            if (BeforeOutput(luaCommand, luaParam, luaInstance, luaEvsDataKey, szRtBuff, out string strItemName, out string strOutputValue, out _))
            {
                // Only "0" or any casing of "false" gives false; every other value, such as "1",
                // "no" or "False " with a trailing space, gives true.
                var data = !(string.Compare(strOutputValue, "0", StringComparison.Ordinal) == 0 ||
                             string.Compare(strOutputValue, "false", StringComparison.OrdinalIgnoreCase) == 0);
                AfterOutput(strItemName, data, luaInstance, luaEvsDataKey);
            }
        }

        /// <summary>
        /// 输出整数Lua命令格式：OutputInteger("Outputer1.OutLighter",10)
        /// <para>Command_OutputInteger(3, "Outputer1.OutLighter:10")</para>
        /// </summary>
        /// <param name="luaCommand">命令头</param>
        /// <param name="luaParam">参数，根据该参数找到对应输出结点并设置相应值</param>
        private static void Command_OutputInteger(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            if (BeforeOutput(luaCommand, luaParam, luaInstance, luaEvsDataKey, szRtBuff, out string strItemName, out string strOutputValue, out _))
            {
                // The parsed int, not the text, is passed to SetAlgorithmLuaNode, with 0 given to
                // ParseInt as its default.
                var data = EVSCore.Common.SystemExtension.ParseInt(strOutputValue, 0);
                AfterOutput(strItemName, data, luaInstance, luaEvsDataKey);
            }
        }

        /// <summary>
        /// 输出浮点数Lua命令格式：OutputFloat("Outputer1.OutLighter",9.128)
        /// <para>Command_OutputFloat(3, "Outputer1.OutLighter:9.128")</para>
        /// </summary>
        /// <param name="luaCommand">命令头</param>
        /// <param name="luaParam">参数，根据该参数找到对应输出结点并设置相应值</param>
        private static void Command_OutputFloat(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            if (BeforeOutput(luaCommand, luaParam, luaInstance, luaEvsDataKey, szRtBuff, out string strItemName, out string strOutputValue, out _))
            {
                var value = EVSCore.Common.SystemExtension.ParseFloat(strOutputValue, 0f);
                AfterOutput(strItemName, value, luaInstance, luaEvsDataKey);
            }
        }

        /// <summary>
        /// 信息输出Lua命令格式：DebugMessage(strMsg) <para>格式：Command_DebugMessage(strMsg)</para>
        /// </summary>
        private static void Command_DebugMessage(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff, int nBuffLen)
        {
            // The message is posted as a non-error, so it is dropped rather than logged when
            // nobody subscribes to MessageArrived.
            luaInstance.OnMessageArrived(luaParam, false);
        }

        /// <summary>
        /// 为输出命令解析命名
        /// </summary>
        /// <param name="luaCommand">Lua命令</param>
        /// <param name="luaParam">lua参数</param>
        /// <param name="luaInstance">执行的Lua实例</param>
        /// <param name="luaEvsDataKey">Lua命令对应的输出数据</param>
        /// <param name="szRtBuff">缓冲地址</param>
        /// <param name="luaNodeId">输出节点</param>
        /// <param name="luaOutputValue">输出值</param>
        /// <param name="errorMessage">错误信息</param>
        /// <returns></returns>
        private static unsafe bool BeforeOutput(string luaCommand, string luaParam, ScriptLua luaInstance, string luaEvsDataKey, IntPtr szRtBuff,
            out string luaNodeId, out string luaOutputValue, out string errorMessage)
        {
            // The outs are set first, so every failure path returns empty strings rather than
            // nulls.
            luaNodeId = string.Empty;
            luaOutputValue = string.Empty;
            errorMessage = string.Empty;
            // Output paths accept only the T prefix, which is narrower than the T, CCD or $ that
            // InputVariable accepts.
            if (string.IsNullOrEmpty(luaParam) || !luaParam.StartsWith("T"))
            {
                byte* end = (byte*)szRtBuff.ToPointer();
                *end = (byte)0;
                errorMessage = "节点路径必须以\"T\"开头";
                luaInstance.OnMessageArrived(errorMessage);
                return false;
            }

            // "T1.Out:5" splits into node "T1.Out" and value "5"; "T1.Out:" gives one part and
            // "T1.Out:a:b" gives three, and both are rejected.
            string[] command = luaParam.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (command.Length != 2)
            {
                errorMessage = $"数值计算Lua脚本{luaCommand}出错，Sequence：{luaEvsDataKey}，{luaParam} Output命令格式错误";
                luaInstance.OnMessageArrived(errorMessage);
                return false;
            }

            luaNodeId = command[0] ??string.Empty;
            luaOutputValue = command[1] ?? string.Empty;
            return true;
        }
        /// <summary>
        /// 执行Lua命令对应的输出赋值操作
        /// </summary>
        /// <param name="luaNodeId">输出节点</param>
        /// <param name="value">值</param>
        /// <param name="luaInstance">执行的Lua脚本实例</param>
        /// <param name="luaEvsDataKey">Lua命令对应的输出数据</param>
        private static void AfterOutput(string luaNodeId, object value, ScriptLua luaInstance, string luaEvsDataKey)
        {
            // A failed write forwards EVSDataMgr.LastError as an error message; a successful write
            // posts nothing.
            if (!EVSDataMgr.SetAlgorithmLuaNode(luaNodeId, value, luaEvsDataKey))
            {
                luaInstance.OnMessageArrived(EVSDataMgr.LastError);
            }
        }

        #endregion

        /// <summary>
        /// Lua执行过程中输出信息
        /// </summary>
        public event EventHandler<string> MessageArrived;
        /// <summary>
        /// Lua执行过程中输出信息
        /// </summary>
        /// <param name="message">输出的消息内容</param>
        /// <param name="error">是否是一个error消息</param>
        protected virtual void OnMessageArrived(string message, bool error = true)
        {
            // Blank messages are dropped. An error with no subscriber goes to the log; any other
            // message is raised to subscribers, so a non-error with no subscriber is discarded.
            if (string.IsNullOrWhiteSpace(message)) return;
            if (MessageArrived == null && error) LoggerHelper.Error(message, null);
            else MessageArrived?.Invoke(this, message);
        }
    }
}
