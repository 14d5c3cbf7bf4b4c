/*
 * Extends the property grid for GetDataSetActivity: after the base designer fills the property
 * list, the activity adds one descriptor per dynamic parameter declaration of a recognised type.
 */
using System.Collections;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Fensanix.Foundation.Wwf.Activities
{
    public class GetDataSetActivityDesigner : BaseActivityDesigner
    {
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            GetDataSetActivity getDataSetActivity = Activity as GetDataSetActivity;

            // get the dynamic properties
            getDataSetActivity.GetPropertyDescriptors(properties);
        }
    }
}
