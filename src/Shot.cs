/*
 * Control that marks one fired cell. Its template must supply PART_Missed and PART_Hit elements,
 * or OnApplyTemplate throws. Once the template is applied, exactly one of them is shown, chosen by
 * the ShotResult given at construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Evvodex.BattleshipSL
{
    public class Shot : Control
    {
        private ShotResult _result;
        private UIElement _missedVisual, _hitVisual;

        public Shot(ShotResult shotResult)
        {
            this.DefaultStyleKey = typeof(Shot);
            _result = shotResult;
        }

        public override void OnApplyTemplate()
        {
            _missedVisual = this.GetTemplateChild("PART_Missed") as UIElement;
            if (_missedVisual == null) throw new ArgumentNullException("PART_Missed", "Missing UIElement for missed state.");

            _hitVisual = this.GetTemplateChild("PART_Hit") as UIElement;
            if (_hitVisual == null) throw new ArgumentNullException("PART_Hit", "Missing UIElement for hit state.");

            ToggleVisual();
        }

        private void ToggleVisual()
        {
            // Both are collapsed first so that only one stays visible. Hit and Sunken both show
            // the hit visual, and only Missed shows the miss visual.
            _hitVisual.Visibility = Visibility.Collapsed;
            _missedVisual.Visibility = Visibility.Collapsed;

            if (_result == ShotResult.Missed)
            {
                _missedVisual.Visibility = Visibility.Visible;
            }
            else
            {
                _hitVisual.Visibility = Visibility.Visible;
            }
        }

    }
}
