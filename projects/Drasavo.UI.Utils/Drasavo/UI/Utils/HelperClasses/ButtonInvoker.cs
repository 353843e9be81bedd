/*
 * Lets code press a Button or ToggleButton through the UI Automation Invoke pattern. The
 * constructor picks an automation peer that provides Invoke for the given control, and Invoke
 * forwards to that peer. A ToggleButton gets MyToggleButtonAutomationPeer, which answers the
 * Invoke pattern itself and runs the button's own click logic.
 */
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Drasavo.UI.Utils.HelperClasses
{
public class ButtonInvoker : IInvokeProvider
{
   private IInvokeProvider _invoker;

   public ButtonInvoker(ButtonBase button)
   {
      ToggleButton toggleButton = button as ToggleButton;
      // ToggleButton is tested first because it is not a Button, so the Button branch would reject
      // it.
      if (toggleButton != null)
      {
          MyToggleButtonAutomationPeer peer = new MyToggleButtonAutomationPeer(toggleButton);
         _invoker = peer.GetPattern( PatternInterface.Invoke ) as IInvokeProvider;
         return;
      }

      Button button1 = button as Button;
      if (button1 != null)
      {
         ButtonAutomationPeer peer = new ButtonAutomationPeer(button1);
         _invoker = peer.GetPattern( PatternInterface.Invoke ) as IInvokeProvider;
      }
      else
         throw new ArgumentException( "Must be of type Button or ToggleButton",  "button" );
   }
   public void Invoke()
   {
      _invoker.Invoke();
   }
}

class MyToggleButtonAutomationPeer : ToggleButtonAutomationPeer, IInvokeProvider
{
   public MyToggleButtonAutomationPeer(ToggleButton owner)
      : base( owner ) 
   { }

   public override object GetPattern( PatternInterface patternInterface )
   {
      if (patternInterface == PatternInterface.Invoke)
         return this;
      else
         return base.GetPattern( patternInterface );
   }

   public void Invoke()
   {
      // Reflection reaches the owner's protected OnClick, so the toggle flips its state and raises
      // Click as a user click would.
      this.Owner.GetType().GetMethod( "OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic )
            .Invoke( this.Owner, null );
   }
}
}
