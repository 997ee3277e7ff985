using System;
using System.Reflection;
using System.Windows.Forms;

namespace Service
{
    internal class CInvokationHelper
    {
       //----------------------------------------------------------------------
       /// <summary>
       /// Calls the control's public method methodName with args. A caller on another thread than
       /// the one that owns the control is marshalled through ctrl.Invoke.
       /// </summary>
       public static void InvokeMethodCtrl(Control ctrl, string methodName, object[] args)
       {
           MethodInfo method = ctrl.GetType().GetMethod(methodName);

           if (ctrl.InvokeRequired)
               ctrl.Invoke(new MethodInvoker(delegate { method.Invoke(ctrl, args); }));
           else
               method.Invoke(ctrl, args);
       }
    }
}
