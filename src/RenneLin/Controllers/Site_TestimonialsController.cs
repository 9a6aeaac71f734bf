/*
 * Serves testimonial cards over HTTP. GET reads every row of tbl_TestimonialCard ordered by
 * sequence number. POST, PUT and DELETE only proceed for users whose role is "ADMIN", and each
 * builds a SQL batch and passes it to ImageHelper, with the uploaded card bytes for POST and PUT.
 * Text fields enter the SQL through SqlText, while integer fields are interpolated directly. Any
 * exception becomes a 500 response carrying the exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Http;

namespace RenneLin.Controllers
{
    [RoutePrefix("api/Site_Testimonials")]
    public class Site_TestimonialsController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Get()
        {
            try
            {
                var dal = new GARNEZOServices.DataAccess();

                // REPLACE strips every '~', so "~/img/a.png" comes back as "/img/a.png". A null
                // SequenceNo becomes 0 and so sorts together with the zero entries.
                var ds = dal.Execute($@"SELECT TestimonialCardId, REPLACE(CardPath, '~', '') AS CardPath, YoutubeURL, CustomerName, isnull(SequenceNo, 0) SequenceNo FROM tbl_TestimonialCard order by SequenceNo");

                var list = new List<object>();

                // If no DataSet or no table comes back, the response is an empty JSON array rather
                // than an error.
                if (ds != null && ds.Tables.Count > 0)
                {
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        // Every column is turned into a string, so SequenceNo 3 is sent as "3" and
                        // a database null becomes "".
                        list.Add(new
                        {
                            CardPath = row["CardPath"].ToString(),
                            YoutubeURL = row["YoutubeURL"].ToString(),
                            CustomerName = row["CustomerName"].ToString(),
                            SequenceNo = row["SequenceNo"].ToString(),
                            TestimonialCardId = row["TestimonialCardId"].ToString()
                        });
                    }
                }

                return Ok(list);
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        /// <summary>
        /// Request body for POST and PUT. Id only selects the row in PUT, and Base64Card is bound
        /// from base64 text in the JSON into bytes.
        /// </summary>
        public class TestimonialCardModel
        {
            public int Id { get; set; }
            public string YoutubeURL { get; set; }
            public string CustomerName { get; set; }
            public int SequenceNo { get; set; }
            public byte[] Base64Card { get; set; }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null stays null, which interpolates as empty text, giving ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        [HttpPost]
        public IHttpActionResult Post([FromBody] TestimonialCardModel model)
        {
            // With no current user the role is null, which also fails the check, so anonymous
            // callers get 401.
            if (GARNEZOServices.AuthenticationHelper.CurrentUser()?.Role != "ADMIN")
                return Unauthorized();
            try
            {
                // CardPath is written as the literal text '[ImgPath]', and the whole query goes to
                // ImageHelper.SaveWithDb along with the card bytes.
                string query = $@"insert into tbl_TestimonialCard (CardPath, YoutubeURL, CustomerName, SequenceNo)
                            values ('[ImgPath]', '{SqlText(model.YoutubeURL)}', '{SqlText(model.CustomerName)}', {model.SequenceNo}) ";

                ImageHelper.SaveWithDb(model.Base64Card, "Testimonial", query);

                return Ok(new { message = "Testimonial card added successfully !" });
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpPut]
        public IHttpActionResult Put([FromBody] TestimonialCardModel model)
        {
            if (GARNEZOServices.AuthenticationHelper.CurrentUser()?.Role != "ADMIN")
                return Unauthorized();
            try
            {
                // The batch first selects the existing CardPath under the name OldImagePath, then
                // overwrites the row, using the same '[ImgPath]' text for CardPath as the insert.
                string query = $@"
                    select CardPath OldImagePath from tbl_TestimonialCard where TestimonialCardId = {model.Id};

                    update tbl_TestimonialCard
                    set CardPath = '[ImgPath]',
                        YoutubeURL = '{SqlText(model.YoutubeURL)}',
                        CustomerName = '{SqlText(model.CustomerName)}',
                        SequenceNo = {model.SequenceNo}
                    where TestimonialCardId = {model.Id}
                ";

                ImageHelper.SaveWithDb(model.Base64Card, "Testimonial", query);

                return Ok(new { message = "Testimonial card added successfully !" });
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }

        [HttpDelete]
        [Route("{id:int}")]
        public IHttpActionResult Delete(int id)
        {
            if (GARNEZOServices.AuthenticationHelper.CurrentUser()?.Role != "ADMIN")
                return Unauthorized();
            try
            {
                // The old path is selected before the row is removed, and both statements go to
                // ImageHelper.DeleteWithDb. The {id:int} constraint means only integer ids reach
                // here, e.g. DELETE api/Site_Testimonials/5.
                string query = $@"
                    select CardPath OldImagePath from tbl_TestimonialCard where TestimonialCardId = {id};
                    delete from tbl_TestimonialCard where TestimonialCardId = {id}
                ";

                ImageHelper.DeleteWithDb(query);

                return Ok(new { message = "Testimonial card added successfully !" });
            }
            catch (Exception ex)
            {
                return InternalServerError(ex);
            }
        }
    }
}
