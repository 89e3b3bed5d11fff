/*
 * Forwards note-document operations to INoteDocProvider. UpdateURL is a separate update call
 * beside the general Update, and the paged list filters by parentIds and keyword, with page number
 * and size from PagingHelper.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class NoteDocService : INoteDocService
    {
        private INoteDocProvider provider;
        public NoteDocService(INoteDocProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(NoteDocEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(NoteDocEntity entity)
        {
            provider.Update(entity);
        }

        public void UpdateURL(NoteDocEntity entity)
        {
            provider.UpdateURL(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public NoteDocEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        /// <summary>
        /// parentIds is one string handed to the provider unsplit; the pager text comes back
        /// through the out parameter.
        /// </summary>
        public IEnumerable<NoteDocEntity> GetPagedList(out string pager, string query, string parentIds, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, parentIds, keyword);
        }
    }
}
