/*
 * Lists the menu screens and dialogs as name and builder pairs for the test app's scene setup.
 * Each builder from Scene adds the controller T and lets TestApp.Fill lay it out. It then runs the
 * optional finish step, which adds the extra children that controller needs. Buttons adds a given
 * number of filled buttons under a group and returns them, so a finish step can extend them
 * further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Backgammon;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Backgammon.Tests
{
    /// <summary>
    /// The scenes of the menu screens and their dialogs, laid out as their controllers expect
    /// (TestApp.Fill), with the few objects more that each needs.
    /// </summary>
    internal static class ScreenScenes
    {
        public static readonly (string, Action)[] All =
        {
            Scene<GameSetupUIController>("GameSetup", ui =>
            {
                TestApp.Add<AtlasImage>(ui.ThemeButton.transform);
                ui.CustomizeButtons.ForEach(b => TestApp.Add<AvatarController>(b.transform));
            }),
            Scene<CustomizeUIController>("Customize", ui =>
            {
                Buttons(ui.FeatureButtons, 7);
                Buttons(ui.Category2Buttons, 2);
                Buttons(ui.Category3Buttons, 3);
                Buttons(ui.ColorButtons, 6);
                Buttons(ui.UnlockOptionButtons, 6);
                // The six option buttons also get an AvatarController each.
                Buttons(ui.OptionButtons, 6).ForEach(b => TestApp.Add<AvatarController>(b.transform));
            }),
            Scene<SettingsUIController>("Settings"),
            Scene<StatsUiController>("Stats"),
            Scene<ShopUIController>("Shop", ui =>
            {
                foreach (var item in new[] { ui.PurchaseAdsItem, ui.PurchaseAvatarsItem, ui.PurchaseThemesItem })
                {
                    // Each shop item gets three named texts and a filled button beneath it.
                    TestApp.Add<Text>(item.transform, "Title");
                    TestApp.Add<Text>(item.transform, "Description");
                    TestApp.Add<Text>(item.transform, "Price");
                    TestApp.Fill(TestApp.Add<GameActionButton>(item.transform));
                }
            }),
            Scene<QuestionDialogController>("QuestionDialog"),
            Scene<UnlockDialogController>("UnlockDialog"),
            Scene<VipDialogController>("VipDialog"),
            Scene<ReviewDialogController>("ReviewDialog")
        };

        private static (string, Action) Scene<T>(string name, Action<T> finish = null) where T : Component
        {
            // The controller is built only when the returned action runs, not when All is
            // initialized.
            return (name, () =>
            {
                var controller = TestApp.Fill(TestApp.Add<T>());
                // Without a finish step, the scene is just the filled controller.
                finish?.Invoke(controller);
            });
        }

        private static List<GameActionButton> Buttons(GameObject group, int count)
        {
            // ToList runs the query at once, so the buttons exist before the caller uses the list.
            return Enumerable.Range(0, count).Select(i => TestApp.Fill(TestApp.Add<GameActionButton>(group.transform))).ToList();
        }
    }
}
