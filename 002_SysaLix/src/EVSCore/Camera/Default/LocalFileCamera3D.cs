/*
 * Serves height-map files as 3D frames. The base file list is narrowed to names ending in the
 * suffix. Each fetch waits for a trigger, loads the next height map, and pairs it with the 2D file
 * of the same name without the suffix.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SysaLix.EVSCore.Common;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Camera.Default
{
    /// <summary>
    /// A LocalFileCamera giving 3D images: each height map "name-3D.ext" of BaseDir in turn, with
    /// "name.ext" beside it, when present, as its 2D image.
    /// </summary>
    [JsonSerializeFlag("b7c2d15e-4f83-4e9a-a6b1-0d5e8f3c7a29")]
    public class LocalFileCamera3D : LocalFileCamera
    {
        private const string HeightMapSuffix = "-3D";

        public override bool Is3DCamera => true;

        public override OperationResult<Image3D> FetchImage3D(uint timeoutInMs)
        {
            string file;
            var fetched = TakeNextFile(timeoutInMs, out file);
            if (!fetched.Success)
            {
                return new OperationResult<Image3D> { Success = false, Message = fetched.Message };
            }
            // TakeNextFile has already used up the trigger and moved to the next file, so a height
            // map that fails to load is skipped on the next fetch.
            var zImage = Image3DHelper.Load3DImage(file);
            if (zImage == null)
            {
                return new OperationResult<Image3D> { Success = false, Message = $"本地文件相机({Id})无法读取3D图像:{file}" };
            }
            string name = Path.GetFileNameWithoutExtension(file);
            // For "part1-3D.png" the name is "part1-3D", and cutting the three suffix characters
            // gives "part1.png" in the same folder. ListImageFiles keeps only names ending in the
            // suffix, so the cut never goes past the start of the name.
            string rawFile = Path.Combine(Path.GetDirectoryName(file), name.Substring(0, name.Length - HeightMapSuffix.Length) + Path.GetExtension(file));
            return new OperationResult<Image3D>
            {
                Success = true,
                Message = Path.GetFileName(file),
                Data = new Image3D
                {
                    Z3DImage = zImage,
                    Raw2DImage = ImageUtility.LoadBitmapFromFile(rawFile),
                },
            };
        }

        protected override List<string> ListImageFiles()
        {
            // This keeps the base list's extension filter and name order. The plain 2D files are
            // therefore never served as frames of their own.
            return base.ListImageFiles()
                .Where(x => Path.GetFileNameWithoutExtension(x).EndsWith(HeightMapSuffix))
                .ToList();
        }
    }
}
