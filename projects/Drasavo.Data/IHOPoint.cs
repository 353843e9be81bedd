// IHOPoint2/IHOPoint3 are the names the IHO vector records (002, 014, 015) give GPoint/GPoint3.
global using IHOPoint2 = Drasavo.IO.Spatial.GPoint;
global using IHOPoint3 = Drasavo.IO.Spatial.GPoint3;
