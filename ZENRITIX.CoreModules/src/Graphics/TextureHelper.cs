namespace ZENRITIX.CoreModules.Graphics
{
    public static class TextureHelper
    {
        public static int GetMIPLevel(double scaleFactor, string sourceType)
        {
            int mipLevel = 3;

            if (sourceType == "CSCAN" || sourceType == "LAYERIMAGE")
            {
                // For CSCAN, the minimum CPU MIP to set is two (achieved through proper rounding) because the others waste memory
                if (scaleFactor > 0.025f)
                    mipLevel = 2;
                if (scaleFactor > 0.05f)
                    mipLevel = 1;
                if (scaleFactor > 0.1f)
                    mipLevel = 0;
            }
            else if (sourceType == "IMAGE")
            {
                // For PowerPoint slides, we still use the full texture to preserve quality.
                return 0;
            }

            return mipLevel;
        }
    }
}
