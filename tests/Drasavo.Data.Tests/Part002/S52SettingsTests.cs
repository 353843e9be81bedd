/*
 * Tests the S-52 display settings. S52Options raises its change events when contour values change,
 * and ENCDisplayCategories finds a category by code and keeps parent and child visibility in step.
 */
using Drasavo.Data.S52;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class S52SettingsTests
    {
        [Fact]
        public void SafetyContourChangeRaisesDepthAndSafetyEventsButIgnoresTinySteps()
        {
            var options = new S52Options();
            int depth = 0, safety = 0;
            options.DepthChanged += (s, e) => depth++;
            options.SafteyCriteriaChanged += (s, e) => safety++;

            // Raising the safety contour by 5 fires both events; raising it by 0.005 fires none,
            // and raising the deep contour fires only DepthChanged. That makes depth 2 and safety
            // 1.
            options.SAFETY_CONTOUR = options.SAFETY_CONTOUR + 5;
            options.SAFETY_CONTOUR = options.SAFETY_CONTOUR + 0.005;
            options.DEEP_CONTOUR = options.DEEP_CONTOUR + 10;

            Assert.Equal(2, depth);
            Assert.Equal(1, safety);
        }

        [Fact]
        public void CategoryLookupFallsBackToTheParentCodeAndVisibilityFollowsTheTree()
        {
            var categories = new ENCDisplayCategories();
            Assert.Same(categories.DangersUnderWater, categories.FindCheck("14023"));
            // No category has this code of its own, so the lookup falls back to the parent code's
            // category.
            Assert.Same(categories.MiscellaneousStandard, categories.FindCheck("26999"));

            categories.Standard.IsVisible = false;
            Assert.False(categories.BuoysBeaconsEtc.IsVisible);

            // Showing a child also shows its hidden parent.
            categories.BuoysBeaconsEtc.IsVisible = true;
            Assert.True(categories.Standard.IsVisible);
        }

        [Fact]
        public void HidingTheStandardDisplayHidesTheDryingLine()
        {
            var categories = new ENCDisplayCategories();
            categories.Standard.IsVisible = false;
            Assert.False(categories.DryingLine.IsVisible);
        }

        [Fact]
        public void HidingTheInformationAreaHidesItsCategoryCode()
        {
            var categories = new ENCDisplayCategories();
            categories.InformationArea.IsVisible = false;
            Assert.False(categories.FindCheck("26240").IsVisible);
        }
    }
}
