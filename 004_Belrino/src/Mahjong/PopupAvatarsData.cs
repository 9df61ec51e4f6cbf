/*
 * Empty popup data type that adds no fields to PopupDataBase.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class PopupAvatarsData : PopupBase.PopupDataBase
	{
	}
}
