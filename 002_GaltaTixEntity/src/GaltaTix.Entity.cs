/*
 * Pairs an application with the form field definitions shown alongside it; the constructor stores
 * both references as given, null included.
 */
using System.Collections.Generic;

namespace GaltaTix.Entity
{
  public  class ViewModelApply
    {

        public CustomApplyEntity CustomApply { get; set; }

        public IEnumerable<FormFileldEntity> FormFileldList { get; set; }

        public ViewModelApply( CustomApplyEntity CustomApply, IEnumerable<FormFileldEntity> FormFileldList)
        {
            this.CustomApply = CustomApply;
            this.FormFileldList = FormFileldList;
        }
    }
}
