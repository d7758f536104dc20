/*
 * A persisted model that holds the date a user registered, beyond what base_model provides.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using BelsaBex.Enums;
using BelsaBex.Helpers;
using SQLite;
using BelsaBex.ViewModels;
using AutoMapper;
using BelsaBex.Models;

namespace IxsaNia.Models
{
    public class UserProfile : base_model
    {
        public DateTime RegistrationDate { get; set; }
    }
}
