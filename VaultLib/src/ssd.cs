namespace vs
{
   /// <summary>
   /// What a decoded serial number grants: n licences of product type t (0 Standard, 1 Gold,
   /// 2 Dragnet, 3 Dragnet Gold, 4 Professional, 5 Professional web-only) for product version v,
   /// expiring e days after 1 January 2004 (0 = permanent).
   /// </summary>
   public class ssd
   {
      public int n;
      public int t;
      public int v;
      public int e;
   }
}
