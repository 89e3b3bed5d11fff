/*
 * Forwards upload-file operations to IUploadFileProvider: insert, update, delete, lookup,
 * CopyUploadFile, and a paged list filtered by parentIds and keyword with paging from
 * PagingHelper.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class UploadFileService : IUploadFileService
    {
        private IUploadFileProvider provider;

        public UploadFileService(IUploadFileProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(UploadFileEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(UploadFileEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public UploadFileEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        /// <summary>
        /// Page number and size are read from PagingHelper instead of being passed in; pager is set
        /// by the provider.
        /// </summary>
        public IEnumerable<UploadFileEntity> GetPagedList(out string pager, string query, string parentIds, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, parentIds, keyword);
        }

        /// <summary>
        /// parentId and copyId go to the provider unchanged as strings, and any copying happens
        /// there.
        /// </summary>
        public void CopyUploadFile(string parentId, string copyId)
        {
            provider.CopyUploadFile(parentId, copyId);
        }
    }
}
