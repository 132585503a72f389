/*
 * Exercises UpdateComponentViewModel, whose selection and enablement depend on static flags for
 * the dock choice, power adapter and BitLocker state. Because those statics are shared by every
 * instance, the assembly runs tests serially and each test starts from a reset baseline, then
 * changes only the flags it studies before building a view model. ToComponentInfo is checked for
 * turning a list of view models back into component data.
 */
using System;
using System.Collections.Generic;
using Torritix.DU.Extensions;
using Torritix.DU.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torritix.DU.Tests
{
    public class UpdateComponentViewModelTests
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so this resets the shared flags to a
        /// permissive state: no dock choice, adapter plugged in, BitLocker off and idle.
        /// </summary>
        public UpdateComponentViewModelTests()
        {
            UpdateComponentViewModel.IsDockSelected = false;
            UpdateComponentViewModel.IsPowerAdapterConnected = true;
            UpdateComponentViewModel.IsBitLockerOperationInProgress = false;
            UpdateComponentViewModel.IsBitLockerEnabled = false;
            UpdateComponentViewModel.IsAutomaticallySuspendBitLockerEnabled = false;
        }

        /// <summary>
        /// Wraps the shared Info helper, marking the component as a dock update before the view
        /// model is created around it.
        /// </summary>
        private static UpdateComponentViewModel Update(string type = "Driver", bool dock = false)
        {
            ComponentInfo info = ComponentInfoTests.Info(type: type);
            info.IsDockUpdate = dock;
            return new UpdateComponentViewModel(info);
        }

        [Fact]
        public void ComponentInfoIsRequired()
        {
            Assert.Throws<ArgumentNullException>(() => new UpdateComponentViewModel(null));
        }

        /// <summary>
        /// An unplugged adapter leaves a BIOS update both unselected and disabled, while a driver
        /// stays selected either way.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void BiosUpdateNeedsThePowerAdapter(bool pluggedIn, bool allowed)
        {
            UpdateComponentViewModel.IsPowerAdapterConnected = pluggedIn;
            UpdateComponentViewModel bios = Update("BIOS");

            Assert.True(bios.RequiresPowerAdapter);
            Assert.Equal(allowed, bios.IsSelected);
            Assert.Equal(allowed, bios.IsUpdateEnabled);
            Assert.True(Update("Driver").IsSelected);
        }

        /// <summary>
        /// An operation in progress blocks BIOS installs, enabled BitLocker blocks them unless
        /// automatic suspension is on, and with BitLocker off they are allowed; a driver stays
        /// allowed.
        /// </summary>
        [Theory]
        [InlineData(true, false, false, false)]
        [InlineData(false, true, false, false)]
        [InlineData(false, true, true, true)]
        [InlineData(false, false, false, true)]
        public void BitLockerBlocksBiosUpdatesUnlessItIsSuspendedAutomatically(bool operationInProgress, bool enabled, bool autoSuspend, bool allowed)
        {
            UpdateComponentViewModel.IsBitLockerOperationInProgress = operationInProgress;
            UpdateComponentViewModel.IsBitLockerEnabled = enabled;
            UpdateComponentViewModel.IsAutomaticallySuspendBitLockerEnabled = autoSuspend;
            UpdateComponentViewModel bios = Update("BIOS");

            Assert.True(bios.AffectsBitLocker);
            Assert.Equal(allowed, bios.IsInstallAllowed);
            Assert.Equal(allowed, bios.IsSelected);
            Assert.True(Update("Driver").IsInstallAllowed);
        }

        [Fact]
        public void CheckedDockBoxKeepsDockUpdatesSelectedAndLocked()
        {
            UpdateComponentViewModel.IsDockSelected = true;
            UpdateComponentViewModel dock = Update(dock: true);

            Assert.True(dock.IsSelected);
            Assert.False(dock.IsUpdateEnabled);
            Assert.False(dock.EnableToolTip);
        }

        /// <summary>
        /// Switching a dock update off with the box unchecked deselects it and shows the tooltip; a
        /// dock update left on shows none.
        /// </summary>
        [Fact]
        public void UncheckedDockBoxShowsTheToolTipOfADockUpdateSwitchedOff()
        {
            UpdateComponentViewModel dock = Update(dock: true);
            dock.IsUpdateEnabled = false;

            Assert.False(dock.IsSelected);
            Assert.True(dock.EnableToolTip);
            Assert.False(Update(dock: true).EnableToolTip);
        }

        [Fact]
        public void UpdateIsAPrerequisiteWhenItIsNeededByAnother()
        {
            UpdateComponentViewModel prerequisite = Update();
            prerequisite.Info.PrerequisiteFor = ComponentInfoTests.Info();

            Assert.True(prerequisite.IsPrerequisite);
            Assert.False(Update().IsPrerequisite);
        }

        /// <summary>
        /// One of the two updates is deselected, so filtering keeps one and not filtering keeps
        /// both.
        /// </summary>
        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 2)]
        public void ToComponentInfoKeepsOnlyTheSelectedUpdatesWhenAsked(bool onlySelected, int count)
        {
            UpdateComponentViewModel deselected = Update();
            deselected.IsSelected = false;
            var updates = new List<UpdateComponentViewModel> { Update(), deselected };

            Assert.Equal(count, updates.ToComponentInfo(onlySelected).Count);
        }
    }
}
