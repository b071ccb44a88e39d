// 单位元素属性的另一个名字：UnitAttrType 即 ETHotfix.UnitAttr
global using UnitAttrType = ETHotfix.UnitAttr;
