/*
 * Wraps delegates as an IEqualityComparer so callers can pass lambdas to hash-based collections
 * and LINQ; equality is required, hashing optional.
 */
using System;
using System.Collections.Generic;

namespace SysaLix.EVSLib.Common
{ 
  public class InlineComparer<T> : IEqualityComparer<T> 
  { 
    public Func<T, T, bool> EqualsMethod { get; private set; }
    public Func<T, int> GetHashCodeMethod { get; private set; }
 
    public InlineComparer(Func<T, T, bool> equals, Func<T, int> hashCode = null)
    {
      if (equals == null)
        throw new ArgumentNullException("equals", "Equals parameter is required for all InlineComparer instances");
 
      EqualsMethod = equals;
      GetHashCodeMethod = hashCode;
    }
 
    public bool Equals(T x, T y) 
    { 
      return EqualsMethod.Invoke(x, y); 
    } 
 
    public int GetHashCode(T obj) 
    { 
      // Without a hash delegate every value hashes to 0, so hash sets put all items in one bucket
      // and compare each with Equals.
      if (GetHashCodeMethod == null)
        return 0;
 
      return GetHashCodeMethod.Invoke(obj); 
    } 
  } 
} 
