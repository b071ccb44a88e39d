/*
 * Grants castle shapes either by shape config id or by blueprint item id. The item path maps the
 * item to a shape config and then calls AddShape, so both paths follow the same rule. An unowned
 * shape is created in the container with empty data, and an owned one gains a star until MaxStar.
 * Unknown ids log an error and return null.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 城堡形态的获得
    /// </summary>
    public static class ShapeContainerSystem
    {
        /// <summary>
        /// 获得形态：已有则升一星（到 MaxStar 为止）
        /// </summary>
        public static ShapeEns AddShape(this ShapeContainer self, int shapeId)
        {
            ShapesConfig config = ShapesConfigCategory.Instance.Get(shapeId);
            // Unknown shape ids are rejected before the container is touched, so no entry is
            // created for them.
            if (config == null)
            {
                Log.Error($"添加不存在的形态：{shapeId}");
                return null;
            }
            ShapeEns shape = self.Get(shapeId);
            if (shape == null)
            {
                // The new shape is keyed by the id string with empty DData; this method does not
                // set its star.
                shape = (ShapeEns)self.New(shapeId.ToString(), new DData());
            }
            else if (shape.Star < config.MaxStar)
            {
                // This is reached only below MaxStar, so with MaxStar 5 a shape already at star 5
                // is returned unchanged and a duplicate grant has no effect.
                shape.Star++;
            }
            return shape;
        }

        /// <summary>
        /// 用图纸道具获得形态
        /// </summary>
        public static ShapeEns AddItemShape(this ShapeContainer self, int itemId)
        {
            ShapesConfig config = ShapesConfigCategory.Instance.GetShapeByItem(itemId);
            if (config == null)
            {
                Log.Error($"图纸没有对应的形态：{itemId}");
                return null;
            }
            // Delegating here makes item grants and direct grants share the star-up rule.
            return self.AddShape(config.Id);
        }
    }
}
