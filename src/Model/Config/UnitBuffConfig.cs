// 单位 Buff 配置的另一个名字：UnitBuffConfig 即 BuffConfig
global using UnitBuffConfig = ETHotfix.BuffConfig;
global using UnitBuffConfigCategory = ETHotfix.BuffConfigCategory;
