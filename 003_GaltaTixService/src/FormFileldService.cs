/*
 * Passes form-field operations to IFormFileldProvider, including an existence check, copying
 * fields between ids, and a paged list filtered by parentIds, title and name with paging from
 * PagingHelper. GetFileldOption is the one method with logic of its own: it renders the provider's
 * option list as HTML option tags, marking the matching one selected.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Text;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class FormFileldService : IFormFileldService
    {
        private IFormFileldProvider provider;

        public FormFileldService(IFormFileldProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(FormFileldEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(FormFileldEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public FormFileldEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        public IEnumerable<FormFileldEntity> GetPagedList(out string pager, string query, string parentIds, string title, string name)
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, parentIds, title, name);
        }

        /// <summary>
        /// The three string ids go to the provider unparsed, and the bool it returns is passed back
        /// as is.
        /// </summary>
        public bool Exists(string fieldname, string fieldId, string categoryId)
        {
            return provider.Exists(fieldname, fieldId, categoryId);
        }
        public void CopyField(string parentId, string copyId)
        {
            provider.CopyField(parentId, copyId);
        }

        public string GetFileldOption(string value = "")
        {
            var list = provider.GetFileldOption();
            var sbr = new StringBuilder();

            // Selection is an exact string match of VALUE against value. Example: value "3" adds
            // the selected attribute to each entry whose VALUE is exactly "3", and the default ""
            // selects only an entry whose VALUE is also "".
            foreach (FileldOptionEntity entity in list)
            {
                sbr.AppendFormat("<option value=\"{0}\"{1}>{2}</option>", entity.VALUE, entity.VALUE == value ? "selected=\"selected\"" : "", entity.Name);
            }
            return sbr.ToString();

        }
    }
}
