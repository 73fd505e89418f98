/*
 * Collects general extension helpers for dictionaries, lists, reflection members, vectors, XML
 * attributes, strings, LINQ sequences and tasks, plus an equality comparer built from a lambda.
 * Most helpers return a fallback value, such as default, an empty string, 0, null or -1, when a
 * key, attribute or match is missing. The XML readers parse attribute text with the built-in
 * TryParse methods or JUtil, and the LINQ set helpers wrap their lambda in LambdaComparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Zensator
{
    public static class DictionaryExtensions
    {
        public static void RemoveAll<TKey, TValue>(this IDictionary<TKey, TValue> dic, Func<TValue, bool> predicate)
        {
            // Matching keys are copied with ToList before removal, because removing while
            // enumerating Keys would invalidate the enumerator.
            foreach (var key in dic.Keys.Where(k => predicate(dic[k])).ToList())
            {
                dic.Remove(key);
            }
        }

        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue defValue = default)
        {
            // Two lookups are made; a missing key gives defValue, which is default(TValue) unless
            // the caller passes one.
            if (!dic.ContainsKey(key))
                return defValue;

            return dic[key];
        }

        public static void SetValue<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            dic[key] = value;
        }

        public static void TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            // An existing key keeps its value, unlike SetValue, which overwrites it.
            if (dic.ContainsKey(key))
                return;

            dic[key] = value;
        }

        public static void TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key)
        {
            if (!dic.ContainsKey(key))
                return;

            dic.Remove(key);
        }
    }

    public static class ListExtensions
    {
        public static void Resize<T>(this List<T> list, int size, T element = default)
        {
            int cur = list.Count;
            // E.g. with count 5, size 3 removes the last two items and size 7 appends two copies
            // of element; for a reference type both copies are the same object.
            if (size < cur)
                list.RemoveRange(size, cur - size);
            else if (size > cur)
            {
                if (size > list.Capacity)   //this bit is purely an optimisation, to avoid multiple automatic capacity changes.
                    list.Capacity = size;
                list.AddRange(Enumerable.Repeat(element, size - cur));
            }
        }

        /// <summary>
        /// Contains uses default equality and scans the list, so each call is linear in the count.
        /// </summary>
        public static bool AddUnique<T>(this List<T> list, T element = default)
        {
            if (list.Contains(element))
                return false;

            list.Add(element);
            return true;
        }
    }

    public abstract class Prototype
    {
        public abstract Prototype Clone();
    }

    public static class ArrayExtensions
    {
        public static bool IsNullOrEmpty<T>(this T[] array)
        {
            return array == null || array.Length == 0;
        }
    }

    public static class TypeExtensions
    {
        /// <summary>
        /// Reads value's field or property through reflection; any other member kind, such as a
        /// method, gives null.
        /// </summary>
        public static object GetValue(this System.Reflection.MemberInfo member, object value)
        {
            if (member is System.Reflection.FieldInfo)
                return (member as System.Reflection.FieldInfo).GetValue(value);

            if (member is System.Reflection.PropertyInfo)
                return (member as System.Reflection.PropertyInfo).GetValue(value);

            return null;
        }

        public static Type GetMemberType(this System.Reflection.MemberInfo member)
        {
            if (member is System.Reflection.FieldInfo)
                return (member as System.Reflection.FieldInfo).FieldType;

            if (member is System.Reflection.PropertyInfo)
                return (member as System.Reflection.PropertyInfo).PropertyType;

            return null;
        }

        /// <summary>
        /// The is test also matches attributes derived from T.
        /// </summary>
        public static bool HasAttribute<T>(this Type type) where T : Attribute
        {
            return System.Reflection.CustomAttributeExtensions.GetCustomAttributes(type).Any(attr => attr is T);
        }

        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            return System.Reflection.CustomAttributeExtensions.GetCustomAttributes(type).FirstOrDefault(attr => attr is T) as T;
        }
    }

    public static class Vector3Extensions
    {
        /// <summary>
        /// Angles are in degrees, as Quaternion.Euler takes them.
        /// </summary>
        public static Vector3 RotateX(this Vector3 p, float rotX)
        {
            return Quaternion.Euler(rotX, 0, 0) * p;
        }

        public static Vector3 RotateY(this Vector3 p, float rotY)
        {
            return Quaternion.Euler(0, rotY, 0) * p;
        }

        public static Vector3 RotateZ(this Vector3 p, float rotZ)
        {
            return Quaternion.Euler(0,0,  rotZ) * p;
        }

        public static Quaternion ToQuaternion(this Vector3 p)
        {
            return Quaternion.Euler(p.x, p.y, p.z);
        }

        public static float Distance(this Vector3 p, Vector3 p2)
        {
            return Vector3.Distance(p, p2);
        }

        /// <summary>
        /// Gives the same result as the vector's magnitude, computed by hand.
        /// </summary>
        public static float GetLength(this Vector3 v)
        {
            return Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        }

        public static Vector3 Cross(this Vector3 a, Vector3 b)
        {
            return new Vector3((a.y * b.z - a.z * b.y), (a.z * b.x - a.x * b.z), (a.x * b.y - a.y * b.x)); 
        }

        /// <summary>
        /// Splits a direction into a heading around y and a pitch around x, both in radians. The
        /// heading comes from Atan2(x, z), and the forward axis (0, 0, 1) is turned by that heading
        /// to (sin, 0, cos). The pitch is the arc cosine of that axis dotted with v, so v should be
        /// unit length. E.g. v = (0, 0.6, 0.8) gives heading 0, dot 0.8 and pitch about 0.6435,
        /// which is negated to -0.6435 because y is positive.
        /// </summary>
        public static void GetRotationAngle(this Vector3 v, out float outRotationX, out float outRotationY)
        {
            /*
            y치가 0이면 x만 +,- 이므로,

            아크탄젠트를 구해서,
            오른쪽이면 90,
            왼쪽이면 -90을 구하자.
            */
            outRotationY = Mathf.Atan2(v.x, v.z);


            float[,] matRotation = new float[4, 4]; //회전 변환행렬 

            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    matRotation[i, j] = 0.0f;       //회전 변환행렬 초기화
                }
            }

            float c = Mathf.Cos(outRotationY), s = Mathf.Sin(outRotationY); //회전 각의 코사인과 사인 값을 구함
            matRotation[0, 0] = c; matRotation[0, 2] = s;                   //y축 회전 변환행렬을 초기화
            matRotation[2, 0] = -s; matRotation[2, 2] = c;


            // Only the first three entries of result are read below, so the all-zero rows 1 and 3
            // of the matrix do not affect the outcome.
            float[] vVector = { 0, 0, 1, 1 };                               //보기 축벡터
            float[] result = new float[4];                                  //회전 변환하고 난 결과 값 벡터

            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    result[i] += vVector[j] * matRotation[i, j];            //4 X 4 를 통한 회전 변환
                }
            }


            //회전이 끝난 축벡터와 v를 곱(Dot Product)해 준다. 내적값
            float dp = 0f;
            for (int i = 0; i < 3; ++i)
            {
                dp += v[i] * result[i];         //dP
            }
            // Clamp stops rounding error from pushing the dot product outside the domain of Acos.
            outRotationX = (Mathf.Acos(Mathf.Clamp(dp, -1f, 1f)));    //radian이며 아크코사인 값에 의한 회전 각 계산

            if (v.y>0f)                           //y가 양수이면
            {                                       //회전 각 만큼 x축으로 마이너스 회전이다.
                outRotationX = -outRotationX;
            }
        }

        /// <summary>
        /// Mirrors v about the plane whose normal is vecNormal, which must be unit length, by
        /// subtracting twice v's normal component. E.g. v (1, -1, 0) with normal (0, 1, 0) becomes
        /// (1, 1, 0).
        /// </summary>
        public static void Reflect(this ref Vector3 v, Vector3 vecNormal)
        {
            v += 2 * Vector3.Dot(-v, vecNormal) * vecNormal;
        }
    }

    public static class XMLExtensions
    {
        public static bool HasAttribute(this XmlNode node, string name)
        {
            // Attributes[name] gives null when the attribute is absent, and every reader below
            // relies on that.
            return node.Attributes[name] != null;
        }

        public static string GetAttr(this XmlNode node, string name)
        {
            var att = node.Attributes[name];
            if (att == null)
                return "";

            return att.Value;
        }

        public static bool GetAttr(this XmlNode node, string name, ref string result)
        {
            var att = node.Attributes[name];
            if (att != null)
            {
                result = att.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// When the attribute is present but unparsable, TryParse writes false over the default, so
        /// defaultValue only covers a missing attribute.
        /// </summary>
        public static bool GetAttrBool(this XmlNode node, string name, bool defaultValue = false)
        {
            bool b = defaultValue;
            var att = node.Attributes[name];
            if (att != null)
            {
                bool.TryParse(att.Value, out b);
            }

            return b;
        }

        /// <summary>
        /// On a failed parse the out argument is reset to false, so result does not keep its
        /// earlier value; the int and float versions behave the same way.
        /// </summary>
        public static bool GetAttrBool(this XmlNode node, string name, ref bool result)
        {
            var att = node.Attributes[name];
            if (att != null)
            {
                return bool.TryParse(att.Value, out result);
            }

            return false;
        }

        /// <summary>
        /// As with the bool version, unparsable text gives 0 rather than defaultValue.
        /// </summary>
        public static int GetAttrInt(this XmlNode node, string name, int defaultValue = 0)
        {
            int a = defaultValue;
            var att = node.Attributes[name];
            if (att != null)
            {
                int.TryParse(att.Value, out a);
            }

            return a;
        }

        public static bool GetAttrInt(this XmlNode node, string name, ref int result)
        {
            var att = node.Attributes[name];
            if (att != null)
            {
                return int.TryParse(att.Value, out result);
            }

            return false;
        }


        /// <summary>
        /// float.TryParse reads with the current culture, and unparsable text gives 0, as with the
        /// int version.
        /// </summary>
        public static float GetAttrFloat(this XmlNode node, string name, float defaultValue = 0.0f)
        {
            float a = defaultValue;
            var att = node.Attributes[name];
            if (att != null)
            {
                float.TryParse(att.Value, out a);
            }

            return a;
        }

        public static bool GetAttrFloat(this XmlNode node, string name, ref float result)
        {
            var att = node.Attributes[name];
            if (att != null)
            {
                return float.TryParse(att.Value, out result);
            }

            return false;
        }

        /// <summary>
        /// The text is handed to JUtil.TryParse with a space separator, and dv comes back unchanged
        /// when the attribute is absent.
        /// </summary>
        public static Vector3 GetAttrVector3(this XmlNode node, string name, Vector3 dv)
        {
            if (node.HasAttribute(name))
                JUtil.TryParse(node.GetAttr(name), ref dv, ' ');
            return dv;
        }

        public static bool GetAttrVector3(this XmlNode node, string name, ref Vector3 dv)
        {
            var att = node.Attributes[name];
            if (att != null)
            {
                return JUtil.TryParse(node.GetAttr(name), ref dv, ' ');
            }

            return false;
        }

        public static Vector3 GetAttrVector3(this XmlNode node, string name)
        {
            return GetAttrVector3(node, name, Vector3.zero);
        }

        public static Vector3 GetAttrHexColor(string strValue)
        {
            return new Vector3();
        }

        /// <summary>
        /// name is an XPath expression; this returns the first match, or null when there is none.
        /// </summary>
        public static XmlNode GetChild(this XmlNode node, string name)
        {
            return node.SelectSingleNode(name);
        }

        public static XmlNodeList GetChilds(this XmlNode node, string name)
        {
            return node.SelectNodes(name);
        }

        /// <summary>
        /// Returns the match's InnerText untrimmed, unlike the no-argument overload, which trims
        /// the first child's text.
        /// </summary>
        public static string GetNodeValue(this XmlNode node, string nodeName, string defaultValue = "")
        {
            var n = node.SelectSingleNode(nodeName);

            if (n == null) return defaultValue;

            return n.InnerText;
        }

        public static string GetNodeValue(this XmlNode node)
        {
            if (!node.HasChildNodes)
                return "";

            return node.FirstChild.InnerText.Trim();
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Consecutive separators produce empty tokens, so token 1 of "a  b" is the empty string.
        /// An index past the end also gives the empty string, while a negative one throws.
        /// </summary>
        public static string GetToken(this string str, int token = 0)
        {
            string[] split = str.Split(new Char[] { ' ', ',', '\t', '\n', '/' });
            if (token >= split.Length)
                return "";

            return split[token];
        }

        public static bool IsEmpty(this string str)
        {
            if (str == null)
                return true;

            if (str.Length == 0)
                return true;

            return str.Equals("");
        }

        /// <summary>
        /// Failed or overflowing text gives 0; e.g. "40000" is too large for short.
        /// </summary>
        public static short ToShort(this string str)
        {
            short n = 0;
            short.TryParse(str, out n);

            return n;
        }

        public static int ToInt(this string str)
        {
            int n = 0;
            int.TryParse(str, out n);

            return n;
        }

        public static long ToLong(this string str)
        {
            long n = 0;
            long.TryParse(str, out n);

            return n;
        }

    }

    //usage - var result = lst1.Intersect(list2, (a, b) => a.data == b.data);
    public class LambdaComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _expression;

        public LambdaComparer(Func<T, T, bool> lambda)
        {
            _expression = lambda;
        }

        public bool Equals(T x, T y)
        {
            return _expression(x, y);
        }

        /// <summary>
        /// Every object hashes to 0, so Except and Intersect put all items in one bucket and decide
        /// equality by the lambda alone, comparing pairs one by one.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }

    public static class LinqExtensions
    {
        //iterate elementwise action
        public static void ForEach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            foreach (var t in @this)
            {
                action(t);
            }
        }

        //getting heading element which has min prop val.
        public static T MinBy<T, TProp>(this IEnumerable<T> source, Func<T, TProp> propSelector)
        {
            // Sorts the whole sequence; ties keep source order, so MinBy returns the first of
            // equal minima, and an empty source gives default(T).
            return source.OrderBy(propSelector).FirstOrDefault();
        }

        //getting heading element which has max prop val.
        public static T MaxBy<T, TProp>(this IEnumerable<T> source, Func<T, TProp> propSelector)
        {
            // OrderBy is stable, so among equal maxima the last one in source order is returned.
            return source.OrderBy(propSelector).LastOrDefault();
        }

        /// <summary>
        /// As with the standard Except, each item in the result appears only once even when listA
        /// holds duplicates.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> listA, IEnumerable<T> listB, Func<T, T, bool> lambda)
        {
            return listA.Except(listB, new LambdaComparer<T>(lambda));
        }

        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> listA, IEnumerable<T> listB, Func<T, T, bool> lambda)
        {
            return listA.Intersect(listB, new LambdaComparer<T>(lambda));
        }

        public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (predicate == null) throw new ArgumentNullException("predicate");

            // Counts positions as it goes and gives -1 when nothing matches, including on an empty
            // sequence.
            int retVal = 0;
            foreach (var item in items)
            {
                if (predicate(item)) return retVal;
                retVal++;
            }
            return -1;
        }
    }

    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run without being awaited; its exception is logged through JLogger
        /// instead of being lost.
        /// </summary>
        public static async void WrapErrors(this System.Threading.Tasks.Task task)
        {
            // Because the method is async void, the caller continues at once; any exception,
            // cancellation included, is caught here and logged.
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                JLogger.WriteError("{0}", ex);
            }
        }
    }
}
