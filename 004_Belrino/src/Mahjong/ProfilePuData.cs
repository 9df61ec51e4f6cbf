/*
 * Popup data whose only addition is a level start location.
 */
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
public class ProfilePuData : PopupBase.PopupDataBase
{
	public ILevelStartLocation levelStarter;
}
}
