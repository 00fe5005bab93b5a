using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
namespace OI2 {
public class DevLine { public bool Show {get;set;} public void SetMarketDevelopment(){} public void SetCashDevelopment(){} public void SetInvestmentDevelopment(){} }
public class RoundLine { public RoundLine(float a,float b,float c,float d){} }
public class RoundLineManager { public void Init(GraphicsDevice g, ContentManager c){} public void Draw(List<RoundLine> l, float r, Color c, Matrix m, float t, string s){} }
}
