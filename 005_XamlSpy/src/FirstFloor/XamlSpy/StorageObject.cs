using System.IO;
using System.Threading.Tasks;
using FirstFloor.XamlSpy.Services;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// A folder or file of an app's storage tree; a file's content is read from the app.
    /// </summary>
    public class StorageObject : DefaultRemoteTreeObject
    {
        private const int PageSize = 64 * 1024;

        public StorageObject(StorageTree tree, _TreeObject o)
            : base(tree, o)
        {
        }

        /// <summary>
        /// Reads the file page by page until the app has sent its whole size.
        /// </summary>
        public async Task<byte[]> ReadAllBytesAsync()
        {
            var service = this.Tree.GetAppService<StorageFileService>();
            using (var content = new MemoryStream())
            {
                for (var pageIndex = 0; ; pageIndex++)
                {
                    var page = await service.InvokeAsync<_FilePage>("ReadFilePage", this.Id.Key, pageIndex, PageSize);
                    content.Write(page.Data, 0, page.Data.Length);
                    if (page.Data.Length == 0 || content.Length >= page.TotalFileSize)
                    {
                        return content.ToArray();
                    }
                }
            }
        }
    }
}
