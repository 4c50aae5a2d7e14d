/*
 * Assorted independent static helpers: cutting a tagged block out of a string, finding the first
 * gap in an index list, reflection-based creation and dictionary type checks, time-plus-random
 * numbers, hex parsing and pinning the current thread to one CPU. Only RandomNumber uses the
 * shared Random.
 */
using SysaLix.AppUtils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using static SysaLix.AppUtils.NativeMethod;


namespace SysaLix.EVSLib.Common
{
  /// <summary>
  ///  帮助类
  /// </summary>
  public class Util
  {
    /// <summary>
    /// Seeded from the low 32 bits of the current ticks and shared by every RandomNumber call.
    /// </summary>
    private static readonly Random _random = new Random(unchecked((int)DateTime.Now.Ticks));
    public static string GetAndRemoveContentByTag(ref string value, string tag)
    {
      string result = "";
      string starttag = "<" + tag + ">";
      string endtag = "</" + tag + ">";
      // Only the first start and first end tag are found; if either is missing its index is -1,
      // the condition fails, and empty is returned with value unchanged.
      int starttagindex = value.IndexOf(starttag);
      int endtagindex = value.IndexOf(endtag);
      if (starttagindex < endtagindex && starttagindex >= 0 && endtagindex < value.Length)
      {
        // For value "a<x>b</x>c" and tag "x" this returns "b" and leaves value as "ac".
        result = value.Substring(starttagindex + starttag.Length, endtagindex - starttagindex - starttag.Length);
        value = value.Remove(starttagindex, endtagindex - starttagindex + endtag.Length);
      }
      return result;
    }

    /// <summary>
    /// 返回连续列表中第一个断点下标
    /// 例如 {0,1,2,3,5,6,7} 返回4
    /// </summary>
    /// <param name="indexs"></param>
    /// <returns></returns>
    public static int NextSequenceInArray(int[] indexs, int start = 0)
    {
      if (indexs == null || indexs.Length == 0)
        return start;
      // Sorts the caller's array in place.
      Array.Sort(indexs);
      for (var i = 0; i < indexs.Length; i++)
      {
        // Checks start, start+1, and so on, one per element; if all are present, as in {0,1,2},
        // the result is the largest value plus one, 3.
        var val = i + start;
        if (!indexs.Contains(val))
          return val;
      }
      return indexs.LastOrDefault() + 1;
    }

    /// <summary>
    /// 反射机制创建实例
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T Generic<T>()
    {
      //创建实例的类型，如果是类类型会自动创建实例，值类型会返回默认值
      Type type = typeof(T);
      if (type.IsClass == true)
      {
        //反射创建实例
        return (T)Activator.CreateInstance(type);
      }
      else
      {
        return default(T);
      }
    }

    /// <summary>
    /// 判断Dict
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsDictionary(Type type)
    {
      if (type.IsGenericType)
      {
        // Compares the open definition, so the checked type's type arguments do not matter.
        var genericTypeDefinition = type.GetGenericTypeDefinition();
        return genericTypeDefinition.IsAssignableFrom(
            typeof(System.Collections.Generic.Dictionary<,>)) || genericTypeDefinition.IsAssignableFrom(typeof(System.Collections.Generic.IDictionary<,>));
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// 生成随机数 - [时间 + 随机数]
    /// </summary>
    /// <returns></returns>
    public static long RandomNumber()
    {

      // Concatenates the tick count digits with an unpadded 0-999 value: ticks 123456 and 42 give
      // 12345642.
      return System.Convert.ToInt64(string.Format("{0}{1}", Environment.TickCount, _random.Next(0, 1000)));
    }

    public static byte[] StringToByteArray(string hex)
    {
      // Removes every 0x prefix, then parses each two-character pair as hex: "0x1a2B" becomes
      // {0x1A, 0x2B}.
      hex = Regex.Replace(hex.ToUpper(), "0X", "");
      return Enumerable.Range(0, hex.Length)
                      .Where(x => x % 2 == 0)
                      .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                      .ToArray();
    }

    /// <summary>
    /// 设置线程绑定的CPU
    /// </summary>
    /// <param name="processorIndex"></param>
    public static void SetCurrentThreadAffinity(int processorIndex)
    {
      IntPtr currentThread = GetCurrentThread();
      // Builds a mask with one bit set; index 2 gives mask 4, so the thread runs only on CPU 2.
      uint bindCpu = (uint)(1 << processorIndex);
      SetThreadAffinityMask(currentThread, new UIntPtr(bindCpu));
    }
  }
}
