namespace ETModel
{
    /// <summary>
    /// 角色拥有的城堡形态
    /// </summary>
    public class ShapeContainer : DContainer<ShapeEns>
    {
    }
}
