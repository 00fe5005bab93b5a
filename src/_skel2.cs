using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace OI2 {
public class Goals { public void Show(Player p, GoalsType t){} public void ShowDebug(){} public void HideDebug(){} }
public class VideoEngine { public void Play(Callback c){ c(); } }
}
