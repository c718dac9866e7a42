/*
 * Holds the picking state for placing reference text in a direct manipulation feature. The
 * constructor takes the feature connection from the activation arguments, opens one graphics
 * context on it and captures the model's current transformation plane. StartPicking then stores
 * the connection's picker. The picker handlers share that graphics context and point list: undo
 * drops the last picked point, and the toleration and profile events clear the drawing. Interrupt
 * raises a static flag before it stops the picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using global::Tekla.Structures.Model;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.BIM.DirectManipulation.Services.Toleration;
using Tekla.Common.Geometry.Primitives;

using MatFont = System.Drawing.Font;
using TF = global::Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.DirectManipulation.DmCreation
{
    public class ReferenceTextCreator
    {

        private readonly IFeatureConnection connection;
        private readonly IGraphicsContext graphics;

        private IPickerService picker;
        private ITolerationListener tolerationListener;
        public global::Tekla.Structures.Model.Component componentje;

        private List<global::Tekla.Common.Geometry.Vector3> pickedPoints;
        private List<global::Tekla.Common.Geometry.Vector3> DepthPoints;
        private TransformationPlane GlobalCoordSys;
        private bool[] pointstaken;
        private int picked = 0;

        public static bool Interrupted { get; set; }

        /// <summary>
        /// The graphics context is opened once here, so every handler clears the same context.
        /// GlobalCoordSys keeps the work plane that is current at construction; later plane changes
        /// are not picked up.
        /// </summary>
        public ReferenceTextCreator(FeatureActivationEventArgs featureActivationEventArgs)
        {
            connection = featureActivationEventArgs.Connection;
            graphics = connection.GraphicsDrawer.OpenContext();
            GlobalCoordSys = new global::Tekla.Structures.Model.Model().GetWorkPlaneHandler().GetCurrentTransformationPlane();
        }

        public void StartPicking()
        {
            picker = connection.Picker;
        }

        /// <summary>
        /// Passes null arguments to OnPickEnding, so a single picked point is handled as the end of
        /// picking.
        /// </summary>
        private void OnPointPicked(IPickerListener sender, PickDeltaEventArgs args)
        {

            OnPickEnding(sender, null);
        }
        private void OnPickEnding(IPickerListener sender, PickerEndingEventArgs args)
        {
        }

        private void OnPickUndone(IPickerListener sender, PickEventArgs args)
        {
            // With no points left, undo does nothing instead of calling RemoveAt(-1), which would
            // throw ArgumentOutOfRangeException.
            if (pickedPoints.Count <= 0)
                return;
            pickedPoints.RemoveAt(pickedPoints.Count - 1);
        }
        private void OnPickPointToleration(IPickerListener sender, PickPointResolveEventArgs args)
        {
            // Clears the whole context, so any graphics drawn earlier in it are removed too.
            graphics.Clear();
        }
        private void OnPickPointShowProfile(IPickerListener sender, PickPointResolveEventArgs args)
        {
            graphics.Clear();
        }
        private void Interrupt()
        {
            // Interrupted is static, so all instances share it and it stays true until something
            // resets it. It is set before StopPicking so that code reacting to the stop already
            // sees it.
            Interrupted = true;
            picker.StopPicking();
        }


    }

}
