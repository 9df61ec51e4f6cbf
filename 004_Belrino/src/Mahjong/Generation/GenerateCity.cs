/*
 * Declares an empty abstract MonoBehaviour base type; only subclasses of it can be attached as
 * components.
 */
using UnityEngine;

namespace Belrino.Mahjong.Generation
{
    public abstract class GenerateCity : MonoBehaviour
    {
    }
}
