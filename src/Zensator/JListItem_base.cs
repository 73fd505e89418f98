/*
 * Declares a JObject subclass that adds no members of its own.
 */
using UnityEngine;

namespace Zensator
{
	public class JListItem_base : JObject
	{
    }
}
