/*
 * Flat projection of Project rows built through EntityView, exposing id, type, name and the
 * reservation, creation and update times mapped by Path attributes.
 */
using Sydevan.Data.Dynamic;
using System;

namespace Sydevan.Asms2.Reservations
{
    public class ProjectView : EntityView<Project, ProjectView>
    {
        public ProjectView() 
        {
        }

        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        [Path("ReservationDate")]
        public DateTime ReservationDate { get; set; }

        [Path("CreatedAt")]
        public DateTime CreatedAt { get; set; }

        [Path("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }
    }
}
