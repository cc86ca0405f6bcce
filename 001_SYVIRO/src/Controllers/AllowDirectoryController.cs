/*
 * Manages normative documents and their attached files. LoadRows feeds a paged grid, EditRow
 * creates or updates a record from a multipart form, RemoveRow marks one as deleted, IsUniqueName
 * checks names before saving, and DownloadFile returns a stored file. The fileId that LoadRows and
 * EditRow return is the key DownloadFile looks up in the Files set. Failures come back through the
 * base Error result, except in IsUniqueName, which answers with bare status codes.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using SYVIRO.Models;
using Microsoft.Extensions.Caching.Memory;
using System.Net.Mail;
using GlobalLibrary;
using SYVIRO.Data.Utilities;
using Newtonsoft.Json;

#pragma warning disable 1591

namespace SYVIRO.Controllers
{
	public class AllowDirectoryController : BaseController
	{
		#region TEMPLATES

		protected override string _partialViewPath => "Shared/EditDialogs/_editAllowDirectoryPartial";

		protected string _viewPath => "~/Views/Reference/AllowDirectory.cshtml";

		public AllowDirectoryController(MVLContext context, IViewRenderService service, IMemoryCache cache)
			: base(context, service, cache)
		{
		}


		public IActionResult Index()
		{
			return View(_viewPath);
		}

		#endregion

		public virtual ActionResult LoadRows(string sidx, string sord, int page, int rows, string searchText, bool isShowDeleted, string searchCol = null)
		{
			try
			{
				var pageIndex = page - 1;
				var pageSize = rows;

				// Only rows whose IsDel equals isShowDeleted are kept, so the grid lists either
				// active or deleted documents, never a mix.
				var queryRes = _db.NormativeDocuments
				                  .AsNoTracking()
				                  .Include(x => x.Document)
				                  .Where(x => x.IsDel == isShowDeleted);

				// The sorting, searching and paging below all run in memory on this materialized
				// list.
				var fullRes = queryRes.Select(x => new
				                                   {
					                                   id = x.Id,
					                                   name = x.Name,
					                                   fullName = x.FullName,
					                                   fileId = x.DocumentID + "",
					                                   file = x.Document == null ? "" : x.Document.Name,
					                                   isDel = x.IsDel + ""
				                                   }).OrderBy(x => x.isDel).ToList();

				// Only "DESC", in any letter case, sorts descending. Any other sord sorts
				// ascending, and an unknown sidx keeps the initial isDel order.
				if (sord.ToUpper() == "DESC")
				{
					switch (sidx)
					{
						case "name":
							fullRes = fullRes.OrderByDescending(s => s.name).ToList();
							break;
						case "fullName":
							fullRes = fullRes.OrderByDescending(s => s.fullName).ToList();
							break;

						case "isDel":
							fullRes = fullRes.OrderByDescending(s => s.isDel).ToList();
							break;
					}
				}
				else
				{
					switch (sidx)
					{
						case "name":
							fullRes = fullRes.OrderBy(s => s.name).ToList();
							break;
						case "fullName":
							fullRes = fullRes.OrderBy(s => s.fullName).ToList();
							break;
						case "isDel":
							fullRes = fullRes.OrderBy(s => s.isDel).ToList();
							break;
					}
				}
				// This is a case-insensitive substring match on name only, and filtering keeps the
				// sorted order.
				if (searchText.IsNotEmpty())
				{
					fullRes = fullRes.Where(x => x.name.ToLower().Contains(searchText.ToLower())).ToList();
				}

				var totalRecords = fullRes.Count();
				var pageCount = Math.Ceiling((decimal)totalRecords / pageSize);
				// With no matches the page count would be 0, so it is raised to 1 and the grid
				// still reports one page.
				if (pageCount == decimal.Zero)
				{
					pageCount += 1;
				}

				fullRes = fullRes.Skip(pageIndex * pageSize).Take(pageSize).ToList();

				// page++ is a post-increment, so the response carries the requested page
				// unchanged.
				return Json(new
				                {
					                total = pageCount,
					                page = page++,
					                records = totalRecords,
					                rows = fullRes
				                });
			}
			catch (Exception e)
			{
				return Error(e);
			}
		}

		/// <summary>
		/// This is a soft delete that keeps the row and only sets IsDel. An unknown id still
		/// returns Success.
		/// </summary>
		public virtual ActionResult RemoveRow(Guid id)
		{
			try
			{
				var obj = _db.NormativeDocuments.FirstOrDefault(x => x.Id == id);

				if (obj.IsNotNull())
				{
					obj.IsDel = true;
					_db.SaveChanges();
				}

				return Success();
			}
			catch (Exception e)
			{
				return Error(e);
			}
		}

		public virtual ActionResult EditRow()
		{
			try
			{
				// One ApplicationFile serves the whole upload, and each non-empty part overwrites
				// its name, type and content. So the last non-empty part wins, and if every part
				// is empty a file with no content is still attached.
				ApplicationFile file = null;
				var files = Request.Form.Files;
				if (files.Count > 0)
				{
					file = new ApplicationFile()
					       {
						       Id = Guid.NewGuid()
					       };
					foreach (var item in files)
					{
						if (item.Length != 0)
						{
							file.Name = item.FileName;
							file.Type = item.ContentType;

							var binary = new byte[item.Length];

							using (var fileStream = item.OpenReadStream())
							{
								fileStream.ReadExactly(binary, 0, binary.Length);
							}

							file.Content = binary;
						}
					}
				}

				if (!Request.Form.ContainsKey("obj"))
				{
					return Error("Не получена модель");
				}

				var obj = JsonConvert.DeserializeObject<NormativeDocument>(Request.Form["obj"]);
				if (obj == null)
				{
					return Error("");
				}

				if (obj.Id.IsEmpty())
				{
					obj.Id = Guid.NewGuid();
					if (file != null)
					{
						obj.Document = file;
					}

					_db.NormativeDocuments.Add(obj);
				}
				else
				{
					// For an existing document, the old file row is removed only when a new file
					// came in, and then IsDel, Name and FullName are copied. If no row has this id
					// nothing changes, yet Success is still returned.
					var old = _db.NormativeDocuments.FirstOrDefault(x => x.Id == obj.Id);
					if (old.IsNotNull())
					{
						var fileObj = _db.Files.FirstOrDefault(x => x.Id == old.DocumentID);
						//Если изменился файл, то перезаписываем
						if (fileObj != null && file != null)
						{
							_db.Files.Remove(fileObj);
						}
						old.IsDel = obj.IsDel;
						old.Name = obj.Name;
						old.FullName = obj.FullName;
						if (file != null)
						{
							old.Document = file;
						}
					}
				}


				_db.SaveChanges();
				// fileId is the new upload's id, or an empty string when no file was sent.
				return Success(new
				               {
					               id = obj.Id,
					               fileId = file?.Id + ""
				               });
			}
			catch (Exception e)
			{
				return Error(e);
			}
		}

		/// <summary>
		/// The name comparison ignores case and includes deleted documents. A given id is excluded
		/// so an edited document can keep its own name. A clash answers 409, success answers 200,
		/// and any exception answers 400.
		/// </summary>
		[HttpGet]
		public virtual ActionResult IsUniqueName(string nameObj, Guid? id)
		{
			try
			{
				if (!id.HasValue)
				{
					if (_db.NormativeDocuments.Any(x => x.Name.ToLower() == nameObj.ToLower()))
					{
						return StatusCode(409);
					}
				}
				else
				{
					if (_db.NormativeDocuments.Any(x => x.Name.ToLower() == nameObj.ToLower() && x.Id != id.Value))
					{
						return StatusCode(409);
					}
				}

				return Ok();
			}
			catch (Exception)
			{
				return BadRequest();
			}
		}

		[HttpGet]
		public ActionResult DownloadFile(Guid fileId)
		{
			try
			{
				var applicationFile = _db.Files.FirstOrDefault(x => x.Id == fileId);
				if (applicationFile == null)
				{
					return Error("");
				}

				return File(applicationFile.Content, applicationFile.Type, applicationFile.Name);
			}
			catch (Exception e)
			{
				return Error(e);
			}
		}
	}
}
